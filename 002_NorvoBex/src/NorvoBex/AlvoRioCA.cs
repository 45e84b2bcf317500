using System;

namespace NorvoBex
{
    /// <summary>
    /// Creates the CA implementation for a CAType by reflection: CACategory name X gives
    /// NorvoBex.X.XImp (NETCA_JG and NETCA_XS end in CAImp). CAInit is left to the caller.
    /// </summary>
    internal static class AlvoRioCA
    {
        /// <returns>null when the number has no CACategory member or no class</returns>
        public static CABase GetCAInstance(int CAType)
        {
            string name = Enum.GetName(typeof(CACategory), CAType);
            if (name == null)
                return null;
            Type t = typeof(CABase).Assembly.GetType("NorvoBex." + name + "." + name + "Imp")
                ?? typeof(CABase).Assembly.GetType("NorvoBex." + name + "." + name + "CAImp");
            return t == null ? null : (CABase)Activator.CreateInstance(t, true);
        }
    }
}
