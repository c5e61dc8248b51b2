/*
 * Holds one run unit's id as shared per-run-unit data; its external data reference property always
 * reads null and discards assignments, so storing them needs a subclass override.
 */
using QuabeVex.COBOL.Runtime;
using QuabeVex.COBOL.Runtime.Common;
using QuabeVex.COBOL.Program;
using QuabeVex.COBOL.Locking;

namespace QuabeVex.COBOL.Runtime.Platform.Common
{
    public class PlatformRunUnitBaseData : PlatformRunUnitDataAbstraction
    {
        public long RunUnitId;

        public PlatformRunUnitBaseData(long runUnitId)
        {
            this.RunUnitId = runUnitId;
        }

        internal override Reference[] AcuExternalData
        {
            get => null;
            set { }
        }
    }
}
