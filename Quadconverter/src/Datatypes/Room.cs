/*
 * Represents a room read from a room element. The element's own attributes become the caption,
 * IDs, user groups, visibility flags and background image. Each roomdevice element read afterwards
 * adds per-device user group, caption, visibility flags and a coVisible number to the ID-keyed
 * dictionaries. GetRoomByID looks rooms up by ID, and ToString gives a label for logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Quadconverter.Datatypes
{
    public class Room
    {
        #region Public Properties

        private long id;
        /// <summary>
        /// Set by Read from the id attribute and matched by GetRoomByID.
        /// </summary>
        public long ID
        {
            get { return id; }
            set { id = value; }
        }

        private long floorID;
        public long FloorID
        {
            get { return floorID; }
            set { floorID = value; }
        }

        private ulong userGroups;

        internal ulong UserGroups
        {
            get { return userGroups; }
            set { userGroups = value; }
        }

        public string Text { get; set; }

        /// <summary>
        /// Short caption from ftext; null when the attribute is absent.
        /// </summary>
        public string FText { get; private set; }

        internal string BackgroundImage { get; private set; }

        #endregion

        #region Internal Properties

        private bool isVisible;

        /// <summary>
        /// Read-only outside Read; true from the constructor and whenever the visible attribute is
        /// missing or unparsable.
        /// </summary>
        internal bool IsVisible
        {
            get { return isVisible; }
        }

        #region Visibility

        private bool visibleInAndroid;

        internal bool VisibleInAndroid
        {
            get { return visibleInAndroid; }
        }

        private bool visibleInIPhone;

        internal bool VisibleInIPhone
        {
            get { return visibleInIPhone; }
        }

        private bool visibleInQC;

        internal bool VisibleInQC
        {
            get { return visibleInQC; }
        }

        #endregion

        #region Devices

        /// <summary>
        /// The ID-keyed dictionaries are filled by Read. The Device-keyed ones start empty and are
        /// filled by BuildingStructure.Prepare.
        /// </summary>
        internal Dictionary<long, ulong> DeviceIDsToUsergroup { get; private set; }

        internal Dictionary<Device, ulong> DevicesToUsergroup { get; private set; }

        internal Dictionary<long, string> DeviceIDsToCaption { get; private set; }

        internal Dictionary<Device, string> DevicesToCaption { get; private set; }

        internal Dictionary<long, bool> DeviceIDsToQCVisibility { get; private set; }

        internal Dictionary<Device, bool> DevicesToQCVisibility { get; private set; }

        internal Dictionary<long, bool> DeviceIDsToIphoneVisibility { get; private set; }

        internal Dictionary<Device, bool> DevicesToIphoneVisibility { get; private set; }

        internal Dictionary<long, bool> DeviceIDsToAndroidVisibility { get; private set; }

        internal Dictionary<Device, bool> DevicesToAndroidVisibility { get; private set; }

        /// <summary>
        /// Raw coVisible number per device, 0 when absent or non-numeric; unlike the other
        /// per-device visibility maps, it holds a number, not a flag.
        /// </summary>
        internal Dictionary<long, long> DeviceIDsToVisibility { get; private set; }

        internal Dictionary<Device, long> DevicesToVisibility { get; private set; }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// All twelve dictionaries are created here, so Read and later code can index them without
        /// null checks; every room visibility flag starts true.
        /// </summary>
        public Room()
        {
            this.DeviceIDsToUsergroup = new Dictionary<long, ulong>();
            this.DevicesToUsergroup = new Dictionary<Device, ulong>();
            this.DeviceIDsToCaption = new Dictionary<long, string>();
            this.DevicesToCaption = new Dictionary<Device, string>();
            this.DeviceIDsToQCVisibility = new Dictionary<long, bool>();
            this.DevicesToQCVisibility = new Dictionary<Device, bool>();
            this.DeviceIDsToIphoneVisibility = new Dictionary<long, bool>();
            this.DevicesToIphoneVisibility = new Dictionary<Device, bool>();
            this.DeviceIDsToAndroidVisibility = new Dictionary<long, bool>();
            this.DevicesToAndroidVisibility = new Dictionary<Device, bool>();
            this.DeviceIDsToVisibility = new Dictionary<long, long>();
            this.DevicesToVisibility = new Dictionary<Device, long>();

            this.isVisible = true;
            this.visibleInAndroid = true;
            this.visibleInIPhone = true;
            this.visibleInQC = true;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Returns the first room with a matching ID, or null for a null collection or no match.
        /// </summary>
        public static Room GetRoomByID(long id, ICollection<Room> rooms)
        {
            if (rooms == null) return null;
            else
            {
                return rooms.FirstOrDefault(x => x.ID == id);
            }
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            // Example: Text "Hall" and ID 12 give "Hall [12]"; a null Text gives " [12]".
            return Text + " [" + ID + "]";
        }

        #endregion

        #region Internal Methods

        internal void Read(XmlReader xml)
        {
            // Moves to the room element so its attributes can be read; they are read only when the
            // element has any.
            xml.MoveToContent();
            // A failed parse writes 0 into id, userGroups and floorID, overwriting any earlier
            // value; the visibility flags fall back to true.
            if (xml.HasAttributes)
            {
                // Caption
                this.Text = xml.GetAttribute("caption");
                // Short Caption
                this.FText = xml.GetAttribute("ftext");
                // ID
                long.TryParse(xml.GetAttribute("id"), out this.id);
                // Allowed User Groups
                ulong.TryParse(xml.GetAttribute("usergrps"), out this.userGroups);
                // FloorID
                long.TryParse(xml.GetAttribute("floorid"), out this.floorID);
                // Visible
                if (!bool.TryParse(xml.GetAttribute("visible"), out this.isVisible))
                    this.isVisible = true;
                // Visible in QuadClient
                if (!bool.TryParse(xml.GetAttribute("qc"), out this.visibleInQC))
                    this.visibleInQC = true;
                // Visible in iPhone App
                if (!bool.TryParse(xml.GetAttribute("gipc"), out this.visibleInIPhone))
                    this.visibleInIPhone = true;
                // Visible in Android App
                if (!bool.TryParse(xml.GetAttribute("gac"), out this.visibleInAndroid))
                    this.visibleInAndroid = true;
                // Background image
                BackgroundImage = xml.GetAttribute("bg");
            }

            // Reads until the reader has no more nodes, so every roomdevice element from here to
            // the end of the reader's input is collected.
            while (xml.Read())
            {
                //<room caption="OG - Zimmer 1" id="2240" usergrps ="1" >
                //  <!-- Spot: A_1/O_1-Zimmerlicht -->
                //      <roomdevice deviceid ="4270" usergrps="1"/>
                //</room>
                if (xml.NodeType == XmlNodeType.Element && xml.Name == "roomdevice")
                {
                    long deviceID = 0;
                    ulong usergroups = 0;
                    long coVisible = 0;
                    // A missing or non-numeric deviceid yields key 0; a repeated deviceid
                    // overwrites that device's earlier entries in every map.
                    long.TryParse(xml.GetAttribute("deviceid"), out deviceID);
                    string visQC = xml.GetAttribute("qc");
                    // Unlike the room's own flags, which use bool.TryParse, these compare text: a
                    // missing attribute means visible and any value other than "true" in any case
                    // means hidden. So qc="1" gives false here, while qc="1" on the room element
                    // falls back to true.
                    DeviceIDsToQCVisibility[deviceID] = visQC == null || visQC.ToLower() == "true";
                    string visIphone = xml.GetAttribute("gipc");
                    DeviceIDsToIphoneVisibility[deviceID] = visIphone == null || visIphone.ToLower() == "true";
                    string visAndroid = xml.GetAttribute("gac");
                    // When gac is absent, falls back to the iPhone value just stored for the same
                    // device.
                    DeviceIDsToAndroidVisibility[deviceID] = visAndroid == null ? DeviceIDsToIphoneVisibility[deviceID] : visAndroid.ToLower() == "true";
                    ulong.TryParse(xml.GetAttribute("usergrps"), out usergroups);
                    DeviceIDsToUsergroup[deviceID] = usergroups;
                    // Stores null when the roomdevice has no caption attribute.
                    DeviceIDsToCaption[deviceID] = xml.GetAttribute("caption");
                    long.TryParse(xml.GetAttribute("coVisible"), out coVisible);
                    DeviceIDsToVisibility[deviceID] = coVisible;
                    Logger.LogInfo("READ roomdevice: [" + deviceID.ToString() + "]");
                }
            }
        }

        #endregion
    }
}
