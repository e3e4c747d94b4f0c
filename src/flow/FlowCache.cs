/*
 * Get loads a flow definition by id. It reads the FContent JSON of the matching FlowInfoBase row
 * over the VISDB connection, deserializes it into a Flow and stores the result in the static Flows
 * dictionary under that id. Clear removes one id from that dictionary.
 */
using System.Collections.Generic;
using SelveZa;
using SelveZa.cache;
using SelveZa.flow;
using SelveZa.db;
using SelveZa.util;

namespace SelveZa.flow
{
    public class FlowCache
    {
        /// <summary>
        /// Static, so every caller in the process shares it; the key is the flow id.
        /// </summary>
        private static SafeDictionary<string, Flow> Flows = new SafeDictionary<string, Flow>();

        /// <summary>
        /// ‘ŕľļ≤ȱĺĽÚ»Ićļļļņ
        /// </summary>
        /// <returns></returns>
        public static Flow Get(string flowid)
        {
            string json=null;
            using (OrmDao orm = new OrmDao("VISDB"))
            {
                FlowInfoBase fb = orm.Get<FlowInfoBase>("*", "Flowid=?", flowid);
                if (fb != null) 
                {
                    json = fb.FContent;
                }
            }
            // A missing row, empty content or JSON that deserializes to null all make Get return
            // null and leave Flows unchanged.
            if(!string.IsNullOrEmpty(json))
            {
				Flow f = JsonHelper.DeserializeJsonToObject<Flow>(json);
                if (f != null)
                {
					
					Flows[flowid] =f;
                    return f;
					
				}
			}
            return null;
        }

        /// <summary>
        /// «Ś≥żļļņ
        /// </summary>
        /// <param name="flowid"></param>
        public static void Clear(string flowid)
        {
            if (Flows.ContainsKey(flowid))
            {
                Flows.Remove(flowid);
            }
        }
    }
}
