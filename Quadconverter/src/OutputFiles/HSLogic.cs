/*
 * Data holders for HS logic interface descriptions: connections split from "element.attribute"
 * IDs, generated and configured slot records, and an abstract base that subclasses fill in
 * ReadXml. GetAttributeList reports which attributes are connected on a given element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    public class HSLogicConnection
    {
        public string ID;
        public string Element;
        public string Attribute;
        public string Value;

        public HSLogicConnection(string id)
        {
            ID = id;
            // Example: "node.min" gives Element "node" and Attribute "min". An id with no dot
            // leaves Attribute null because the failing index is caught, and text after a second
            // dot is dropped.
            try
            {
                Element = id.Split('.')[0];
                Attribute = id.Split('.')[1];
            }
            catch (Exception) { }
        }
    }

    public class GeneratedSlot
    {
        public long id;
        public string name;
        public GeneratedSlot(long id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }

    public class ConfiguredSlot
    {
        public string logic_node;
        public string slot_id;

        public ConfiguredSlot(string logic, string slot)
        {
            logic_node = logic;
            slot_id = slot;
        }
    }

    public abstract class HSLogicInterfaceData
    {
        public string id = "";

        public List<ConfiguredSlot> configured_slots;
        public List<HSLogicConnection> ConnectionList;

        public long ko_min;
        public long ko_max;

        public HSLogicInterfaceData()
        {
            ConnectionList = new List<HSLogicConnection>();
            configured_slots = new List<ConfiguredSlot>();
        }

        public abstract void ReadXml(XmlReader xml);

        /// <summary>
        /// Returns the Attribute of each connection whose Element matches exactly, in list order
        /// and keeping duplicates; the list is empty when none match.
        /// </summary>
        public List<string> GetAttributeList(string element)
        {
            var result = new List<string>();
            foreach (var connection in ConnectionList)
            {
                if (connection.Element == element)
                {
                    result.Add(connection.Attribute);
                }
            }
            return result;
        }
    }
}
