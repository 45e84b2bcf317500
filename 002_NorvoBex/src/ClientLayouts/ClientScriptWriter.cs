using System.Text;
using System.Windows.Forms;
using System.Management;
using OJ3NYruLuQopujVSSG;
using ResourceStrings;
namespace ClientLayouts
{
    class ClientScriptWriter : ClientScriptBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // The two branches share their first three lines and most of their last seven, so a
            // change meant for both layouts must be made in both lists.
            if (UseCustomLayOut)
            {
                // Each lookup is appended as its own line in this order, and the page receives
                // them as one script, so reordering or dropping an entry changes what the browser
                // runs.
                sb.AppendLine(StringTable.GetString(183422));
                sb.AppendLine(StringTable.GetString(183596));
                sb.AppendLine(StringTable.GetString(184486));
                sb.AppendLine(StringTable.GetString(185138));
                sb.AppendLine(StringTable.GetString(185426));
                sb.AppendLine(StringTable.GetString(185706));
                sb.AppendLine(StringTable.GetString(185982));
                sb.AppendLine(StringTable.GetString(186256));
                sb.AppendLine(StringTable.GetString(186560));
                sb.AppendLine(StringTable.GetString(186798));
                sb.AppendLine(StringTable.GetString(187126));
                sb.AppendLine(StringTable.GetString(187420));
                sb.AppendLine(StringTable.GetString(187654));
                sb.AppendLine(StringTable.GetString(187946));
                sb.AppendLine(StringTable.GetString(188392));
                sb.AppendLine(StringTable.GetString(188704));
                sb.AppendLine(StringTable.GetString(189172));
                sb.AppendLine(StringTable.GetString(189540));
                sb.AppendLine(StringTable.GetString(190054));
                // Only this closing entry and the middle block differ from the default layout.
                sb.AppendLine(StringTable.GetString(926084));
            }
            else
            {
                // Default layout: same opening lines as the custom branch, with its own middle
                // block from here on.
                sb.AppendLine(StringTable.GetString(183422));
                sb.AppendLine(StringTable.GetString(183596));
                sb.AppendLine(StringTable.GetString(184486));
                sb.AppendLine(StringTable.GetString(190394));              
                sb.AppendLine(StringTable.GetString(190764));
                sb.AppendLine(StringTable.GetString(191122));
                sb.AppendLine(StringTable.GetString(191490));
                sb.AppendLine(StringTable.GetString(191860));
                sb.AppendLine(StringTable.GetString(192256));
                sb.AppendLine(StringTable.GetString(192572));
                sb.AppendLine(StringTable.GetString(192978));
                sb.AppendLine(StringTable.GetString(187420));
                sb.AppendLine(StringTable.GetString(193350));
                sb.AppendLine(StringTable.GetString(187946));
                sb.AppendLine(StringTable.GetString(188392));
                sb.AppendLine(StringTable.GetString(188704));
                sb.AppendLine(StringTable.GetString(189172));
                sb.AppendLine(StringTable.GetString(189540));
                sb.AppendLine(StringTable.GetString(190054));
                // The closing entry differs from the custom branch's final line.
                sb.AppendLine(StringTable.GetString(926358));
            }
          
            // A new builder is returned on every call, so callers may append to it without
            // affecting later calls.
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The markup is two fixed lines in this order, with no layout-dependent variation.
            sb.AppendLine(StringTable.GetString(193786));
            sb.AppendLine(StringTable.GetString(94632));
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // This client names no handler resource; callers get an empty name rather than null.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // The value comes from the string table, so it changes only when that table entry
            // changes.
            return StringTable.GetString(21958);
        }


    }
}
