using System;

namespace EllaLio.Core.EVO
{
    /// <summary>
    /// Links an e_EvoGas member to its e_EvoGasMQ entry (the two enums are numbered apart).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EvoGasMQAttribute : Attribute
    {
        public e_EvoGasMQ GasMQ { get; }

        public EvoGasMQAttribute(e_EvoGasMQ gasMQ) { GasMQ = gasMQ; }
    }
}
