/*
 * Keeps an in-memory list of operators for the OperatorsLib interface. Add builds each entry from
 * its id, name, avatar and order. List returns the live list itself, so edits made through it
 * change this instance. Copy rebuilds every entry through Add, so the copy holds new Operator
 * objects with the same values.
 */
using EllaLio.Core.Data.Analyzer;
using System.Collections.Generic;
using sw.j1grpc;
using MITEVEX.Lang.Core;

namespace MITEVEX.J1Comm.Data
{
    public class J1Operators : OperatorsLib
    {
        List<EllaLio.Core.Data.Analyzer.Operator> _operators = new List<EllaLio.Core.Data.Analyzer.Operator>();

        public void Add(uint id, string name, string avatar, int order)
        {
            _operators.Add(new EllaLio.Core.Data.Analyzer.Operator() { Id = id, Name = name, Avatar = avatar, Order = order });
        }

        public override List<EllaLio.Core.Data.Analyzer.Operator> List => _operators;

        public override OperatorsLib Copy()
        {
            J1Operators copy = new J1Operators();
            foreach (EllaLio.Core.Data.Analyzer.Operator o in _operators)
                copy.Add(o.Id, o.Name, o.Avatar, o.Order);
            return copy;
        }
    }
}
