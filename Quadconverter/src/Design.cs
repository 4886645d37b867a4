/*
 * Holds which of seven numbered designs are enabled, read from XML attributes design_0 to
 * design_6. DetermineDesigns parses the flags into the static UseDesign selection, then appends
 * the names of the enabled ones in index order to the list behind Designs. Designs is a read-only
 * view of that same list, so it reflects later additions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Xml;

namespace Quadconverter
{
    public sealed class Design
    {
        public const string Name0 = "design_0";
        public const string Name1 = "design_1";
        public const string Name2 = "design_2";
        public const string Name3 = "design_3";
        public const string Name4 = "design_4";
        public const string Name5 = "design_5";
        public const string Name6 = "design_6";
        /// <summary>
        /// Seven flags indexed 0 to 6; an index outside that range throws from the array.
        /// </summary>
        public class Selection
        {
            public const byte Number = 7;

            private bool[] values = new bool[Number];

            public bool this[int index]
            {
                get { return values[index]; }
                set { values[index] = value; }
            }

            public bool Any
            {
                get { return values[0] || values[1] || values[2] || values[3] || values[4] || values[5] || values[6]; }
            }

            public bool IsQC
            {
                // True when any of designs 1 to 4 is selected; designs 0, 5 and 6 do not count.
                get { return values[1] || values[2] || values[3] || values[4]; }
            }

            public bool IsSelected(string design)
            {
                switch (design)
                {
                    case Name0:
                        return values[0];
                    case Name1:
                        return values[1];
                    case Name2:
                        return values[2];
                    case Name3:
                        return values[3];
                    case Name4:
                        return values[4];
                    case Name5:
                        return values[5];
                    case Name6:
                        return values[6];
                    // Any name other than the seven constants counts as not selected.
                    default:
                        return false;
                }
            }
        }

        private static readonly List<string> designs;


        static Design()
        {
            designs = new List<string>();
            // Wraps the live list rather than a copy.
            Designs = new ReadOnlyCollection<string>(designs);
            UseDesign = new Selection();
        }

        /// <summary>
        /// No instances; only the static members are used.
        /// </summary>
        private Design()
        {
        }


        public static ReadOnlyCollection<string> Designs { get; private set; }

        public static Selection UseDesign { get; private set; }


        internal static void DetermineDesigns(XmlReader xml)
        {
            bool[] selections = new bool[Selection.Number];
            for (int i = 0; i < selections.Length; ++i)
            {
                bool selection;
                // Reads from the reader's current element; a missing or unparseable attribute
                // leaves that flag false.
                if (Boolean.TryParse(xml.GetAttribute("design_" + i), out selection))
                    selections[i] = selection;
            }
            SetSelections(selections);
            PrepareDesigns();
        }

        private static void SetSelections(bool[] selections)
        {
            for (int i = 0; i < selections.Length; ++i)
                UseDesign[i] = selections[i];
        }

        private static void PrepareDesigns()
        {
            for (int i = 0; i < Selection.Number; ++i)
            {
                // Nothing clears designs first, so each DetermineDesigns call appends the enabled
                // names again.
                if (UseDesign[i])
                    designs.Add("design_" + i);
            }
        }
    }
}
