/*
 * Supplies client-side script text by overriding the hooks of ClientScriptBase, with each piece
 * pulled from StringTable by a numeric key and stacked line by line in a StringBuilder. EpClientJS
 * picks between two key sequences on the inherited UseCustomLayOut flag, and EpClientObj returns a
 * fixed two-entry block. The remaining overrides return an empty string, an empty builder or a
 * single table entry, so the class holds no state of its own and its members can be called in any
 * order.
 */
using System.Text;
using ClientScriptCore;using ResourceStrings;
namespace ClientScripts
{
    internal class ClientScriptBuilder : ClientScriptBase
    {
        /// <summary>
        /// Builds a fresh builder on every call, so callers may append to the result without
        /// affecting later calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Both branches open with the same three keys and close with the same run from 219808
            // to 230514, so any change to that shared prefix or suffix has to be made in both
            // branches.
            if (this.UseCustomLayOut)
            {

                sb.AppendLine(StringTable.GetString(215142));
                sb.AppendLine(StringTable.GetString(215170));
                sb.AppendLine(StringTable.GetString(215380));

                // Layout-specific middle section, eleven entries long, which also holds key
                // 187420.
                sb.AppendLine(StringTable.GetString(229544));
                sb.AppendLine(StringTable.GetString(216082));
                sb.AppendLine(StringTable.GetString(216920));
                sb.AppendLine(StringTable.GetString(217420));
                sb.AppendLine(StringTable.GetString(230070));
                sb.AppendLine(StringTable.GetString(186560));
                sb.AppendLine(StringTable.GetString(244970));
                sb.AppendLine(StringTable.GetString(218642));
                sb.AppendLine(StringTable.GetString(187420));
                sb.AppendLine(StringTable.GetString(219168));

                // The order of these closing entries is the order the lines appear in the output,
                // so they must stay in this sequence.
                sb.AppendLine(StringTable.GetString(219808));
                sb.AppendLine(StringTable.GetString(220284));
                sb.AppendLine(StringTable.GetString(221000));
                sb.AppendLine(StringTable.GetString(221578));
                sb.AppendLine(StringTable.GetString(222136));
                sb.AppendLine(StringTable.GetString(222728));
                sb.AppendLine(StringTable.GetString(230514));
            }
            else
            {

                sb.AppendLine(StringTable.GetString(215142));
                sb.AppendLine(StringTable.GetString(215170));
                sb.AppendLine(StringTable.GetString(215380));

                // Middle section for the default layout, which reaches 187420 only after the
                // 719522 and 227614 entries.
                sb.AppendLine(StringTable.GetString(223506));
                sb.AppendLine(StringTable.GetString(224118));
                sb.AppendLine(StringTable.GetString(225142));
                sb.AppendLine(StringTable.GetString(225756));
                sb.AppendLine(StringTable.GetString(226370));
                sb.AppendLine(StringTable.GetString(226906));

                sb.AppendLine(StringTable.GetString(719522));
                sb.AppendLine(StringTable.GetString(227614));

                sb.AppendLine(StringTable.GetString(187420));
                sb.AppendLine(StringTable.GetString(228238));
                sb.AppendLine(StringTable.GetString(219808));
                sb.AppendLine(StringTable.GetString(220284));
                sb.AppendLine(StringTable.GetString(221000));
                sb.AppendLine(StringTable.GetString(221578));
                sb.AppendLine(StringTable.GetString(222136));
                sb.AppendLine(StringTable.GetString(222728));
                sb.AppendLine(StringTable.GetString(230514));
            }
            // Each AppendLine adds a line terminator, so the result ends with a line break after
            // the last entry.
            return sb;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]


        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            // Two entries in a fixed order, with no dependence on the layout flag.
            sb.AppendLine(StringTable.GetString(229046));

            sb.AppendLine(StringTable.GetString(229260));
            return sb;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]



        public override string EpClientAxdName()
        {
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty but non-null builder, so callers can append to or read it without a
            // null check.
            StringBuilder sb = new StringBuilder();

            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // A single table lookup with no caching, so each call fetches the entry again.
            return StringTable.GetString(21958);
        }
    }
}
