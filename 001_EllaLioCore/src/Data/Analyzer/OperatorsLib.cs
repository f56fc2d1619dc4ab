/*
 * Abstract contract for an operator list that exposes its entries and can produce a copy.
 */
using System.Collections.Generic;

using EllaLio.Core.Data.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EllaLio.Core.Data.Analyzer
{
    public abstract class OperatorsLib : VComBindable
    {
        public abstract List<Operator> List { get; }
        public abstract OperatorsLib Copy();
    }
}
