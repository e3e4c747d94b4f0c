/*
 * Plain data classes for a flow definition: a Flow holds its step data (FData), its nodes (FNode)
 * and its lines (FLine), each line having from and to ends. FlowCache builds a Flow by
 * deserializing stored JSON text, so the property names here must match the keys in that JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveZa.util;
using SelveZa.orm;
using SelveZa.action;
using SelveZa.db;

namespace SelveZa.flow
{
    /// <summary>
    /// ¿˙ ∑ˆ€£ Ω
    /// </summary>
    public class Flow
    {
        public string Flowid { get; set; }
        public string FlowName { get; set; }
        public List<FData> Data { get; set; }
        public List<FNode> Nodes { get; set; }
        public List<FLine> Lines { get; set; }
    }

    /// <summary>
    /// Ķń◊ī√ŤŔą“Ů
    /// </summary>
    public class FLine
    {
        public string lid { get; set; }
        public string type { get; set; }
        public string from {get;set;}
        public string to { get; set; }
        public string name { get; set; }
    }

    public class FNode
    {
        public string nid { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }

    public class FData
    {
        public string Tid { get; set; }
        public string Status { get; set; } //◊īŐ¨
        public int Level { get; set; }
        public string UserNames { get; set; }
        public string UserIds { get; set; } // ∂‘”¶◊īŐ¨£® Ô∑÷∂Ő∑÷∫Ň£©£¨±»»Á00 ŻŤ01 ŻŤ02 ŻŤ03
        public string ApplyFields { get; set; } //…Í«Ž◊÷∂Œ
        public string Right { get; set; } //»®œř
        public string Right_Text { get; set; } //»®œř√Ť ų
        public string Role { get; set; } // Ŗī»į
        public string Role_Text { get; set; } // Ŗī»į√Ť ų
        public string EventStr { get; set; }
        /// <summary>
        /// FlowDataAction.SaveFlowApply reads this as ';'-separated entries, and only entries of
        /// the form UF:name=source,name=source change the run node.
        /// </summary>
        public String MainUpdate { get; set; }
    }
}
