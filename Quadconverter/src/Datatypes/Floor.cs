/*
 * Holds one floor read from an XML element's attributes, plus child floor and room lists that
 * start empty and that Read does not fill. Read sets the ID, parent floor, caption, user groups
 * and four visibility flags, and GetFloorByID looks a floor up in a collection by that ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Quadconverter.Datatypes
{
	public class Floor
	{
		long id;
		long parentID;
		

		bool isChild;
		ulong userGroups;
		bool isVisible;
		bool visibleInAndroid;
		bool visibleInIPhone;
		bool visibleInQC;

		/// <summary>
		/// All four visibility flags start true, so a Floor that never passes through Read, or
		/// whose element has no attributes, counts as visible everywhere.
		/// </summary>
		public Floor ()
		{
			ChildFloors = new List<Floor> ();
			ChildRooms = new List<Room> ();
			isVisible = true;
			visibleInAndroid = true;
			visibleInIPhone = true;
			visibleInQC = true;
		}

		public ICollection<Floor> ChildFloors { get; private set; }

		public ICollection<Room> ChildRooms { get; private set; }

		public long ID { 
			get { return id; } 
			set { id = value; }
		}

		public long ParentID { 
			get { return parentID; } 
			set { parentID = value; } 
		}

		public string Text { get; set; }

		public bool IsChild {
			get { return isChild; }
			set { isChild = value; }
		}

		internal ulong UserGroups {
			get { return userGroups; }
			set { userGroups = value; }
		}

		internal bool IsVisible {
			get { return isVisible; }
		}

		internal bool VisibleInAndroid {
			get { return visibleInAndroid; }
		}

		internal bool VisibleInIPhone {
			get { return visibleInIPhone; }
		}

		internal bool VisibleInQC {
			get { return visibleInQC; }
		}

		/// <summary>
		/// Returns the first floor whose ID matches, so with duplicate IDs the earlier one wins; a
		/// null collection or no match gives null.
		/// </summary>
		public static Floor GetFloorByID (long id, ICollection<Floor> floors)
		{
			if (floors == null) {
				return null;
			}

			return floors.FirstOrDefault (x => x.ID == id);
		}

		public override string ToString ()
		{
			return Text + " [" + ID + "]"; 
		}

		internal void Read (XmlReader xml)
		{
			if (xml.HasAttributes) {
				Text = xml.GetAttribute ("caption");
				long.TryParse (xml.GetAttribute ("id"), out id);
				ulong.TryParse (xml.GetAttribute ("usergrps"), out userGroups);
				long.TryParse (xml.GetAttribute ("floorid"), out parentID);

				// TryParse leaves false on a missing or unparsable value, so an element without
				// "visible" hides the floor on all platforms; likewise a missing "qc", "gipc" or
				// "gac" hides it on that one platform.
				bool.TryParse (xml.GetAttribute ("visible"), out isVisible);

				if (isVisible) {
					bool.TryParse (xml.GetAttribute ("qc"), out visibleInQC);
					bool.TryParse (xml.GetAttribute ("gipc"), out visibleInIPhone);
					bool.TryParse (xml.GetAttribute ("gac"), out visibleInAndroid);
				} else {
					visibleInQC = false;
					visibleInIPhone = false;
					visibleInAndroid = false;
				}
			}
		}
	}
}
