/*
 * Describes a vehicle for routing: its dimensions, weights, axle and trailer counts, vehicle type,
 * and up to 20 load entries, laid out as a value type marked for JSON serialization and a native
 * struct. Load entries are read and written by index through range-checked accessors, with
 * LoadCount tracking one past the highest index set. XML import reads the type attribute, fills
 * every non-constant public int field by reflection from child elements named after the field
 * without its unit suffix, then reads any LoadInfo block; export writes the same shapes back. The
 * hash code mixes in the type, non-empty loads and every int field.
 */
namespace Zennetia.SyraLor.Routing
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Xml;
    using Zennetia.SyraLor.Exceptions;
    using Zennetia.SyraLor.Internal;

    [JSONSerializable]
    [MakeNativeStruct("vehiclespecstructure.h", "VehicleSpec")]
    public struct VehicleSpec
    {
        /// <summary>
        /// Fixed capacity of Load; both the inline marshalling size and the range check use it, so
        /// valid load numbers are 0 to 19.
        /// </summary>
        public const int LoadLength = 20;
        [OptionalMember]
        [Serialize]
        public int Height_cm;
        [Serialize]
        [OptionalMember]
        public int Width_cm;
        [OptionalMember]
        [Serialize]
        public int Length_cm;
        [OptionalMember]
        [Serialize]
        public int MaxTrailerLength_cm;
        [OptionalMember]
        [Serialize]
        public int TractorLength_cm;
        [OptionalMember]
        [Serialize]
        public int KingpinToLastAxle_cm;
        [Serialize]
        [OptionalMember]
        public int KingpinToMiddleOfLastTandem_cm;
        [Serialize]
        [OptionalMember]
        public int KingpinToEnd_cm;
        [OptionalMember]
        [Serialize]
        public int GrossWeight_kg;
        [OptionalMember]
        [Serialize]
        public int MaxAxleWeight_kg;
        [Serialize]
        [OptionalMember]
        public int UnladenWeight_kg;
        [OptionalMember]
        [Serialize]
        public int MaxTandemAxleWeight_kg;
        [OptionalMember]
        [Serialize]
        public int MaxTridemAxleWeight_kg;
        [Serialize]
        [OptionalMember]
        public int WeightPerInchWidthOfTire_kg;
        [Serialize]
        [OptionalMember]
        public int NumberOfAxles;
        [OptionalMember]
        [Serialize]
        public int NumberOfAxlesOnTrailers;
        [OptionalMember]
        [Serialize]
        public int NumberOfWheels;
        [OptionalMember]
        [Serialize]
        public int NumberOfTrailers;
        [Serialize]
        [OptionalMember]
        [CustomNativeName("VehicleTypeValue", true)]
        public VehicleType VehicleType;
        /// <summary>
        /// One past the highest load index ever set; SetLoadInfo only raises it, and export and
        /// hashing walk indices below it.
        /// </summary>
        [Serialize]
        [OptionalMember]
        [CustomNativeName("LoadCount", true)]
        internal uint LoadCount;
        /// <summary>
        /// Marshalled as an inline array of 20 elements; stays null until the first SetLoadInfo
        /// allocates it.
        /// </summary>
        [OptionalMember]
        [CustomNativeName("Load", true)]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=LoadLength)]
        [Serialize]
        internal LoadElementType[] Load;

        public void GetLoadInfo(int loadNum, out LoadType type, out uint kg)
        {
            // The index is checked before the null test, so an out-of-range index throws even when
            // no loads exist, while an unallocated array reads as None with 0 kg.
            CheckLoadNumRange(loadNum);

            if (Load == null)
            {
                type = LoadType.None;
                kg = 0;
                return;
            }

            type = Load[loadNum].LoadType;
            kg = Load[loadNum].LoadWeight;
        }

        /// <summary>
        /// Setting index 4 on a fresh spec allocates all 20 slots and sets LoadCount to 5 without
        /// touching slots 0 to 3. Once allocated, the array is shared by every copy of this struct,
        /// but LoadCount is held per copy.
        /// </summary>
        public void SetLoadInfo(int loadNum, LoadType type, uint kg)
        {
            CheckLoadNumRange(loadNum);

            if (Load == null)
                Load = new LoadElementType[LoadLength];

            if (loadNum >= LoadCount)
                LoadCount = (uint)loadNum + 1;

            Load[loadNum].LoadType = type;
            Load[loadNum].LoadWeight = kg;
        }

        /// <summary>
        /// Accepts 0 through LoadLength - 1; anything else throws InvalidLoadNumberException naming
        /// loadNum.
        /// </summary>
        static void CheckLoadNumRange(int LoadNumber)
        {
            if (LoadNumber < 0 || LoadNumber >= VehicleSpec.LoadLength)
                throw new InvalidLoadNumberException(
                    "loadNum",
                    LoadNumber,
                    "Load number must be between 0 and " + (LoadLength - 1).ToString());
        }

        public static VehicleSpec FromXml(XmlNode node)
        {
            // Reads both the type attribute and the field elements from the same node.
            return FromXml(node, node);
        }

        internal static VehicleSpec FromXml(XmlNode node, XmlNode attrNode)
        {
            VehicleSpec spec = new VehicleSpec();
            // The type attribute, in either capitalisation, is required, because SelectSingleNode
            // yields null when it is absent and .Value then throws. "car" in any case maps to
            // Auto, and other names parse case-insensitively.
            string vehicleType = node.SelectSingleNode("@type|@Type").Value;
            if (vehicleType.ToLower() == "car") vehicleType = "Auto";
            spec.VehicleType = (VehicleType)Enum.Parse(
                typeof(VehicleType),
                vehicleType,
                true);
            spec.LoadFields(attrNode);
            return spec;
        }

        void LoadFields(XmlNode attrNode)
        {
            // Boxes this so that FieldInfo.SetValue writes into one heap copy, which is copied
            // back below; calling SetValue on the struct directly would only change a temporary
            // boxed copy.
            object boxed = this;
            FieldInfo[] fields = typeof(VehicleSpec).GetFields();

            foreach (FieldInfo field in fields)
            {
                // GetFields with no flags returns only public fields, so internal LoadCount and
                // Load are skipped; the constant LoadLength is excluded by IsLiteral, and
                // VehicleType is not an int.
                if (field.FieldType == typeof(int) && !field.IsLiteral)
                {
                    // Height_cm is read from a Height child and GrossWeight_kg from GrossWeight,
                    // while NumberOfAxles keeps its name. An absent element leaves the field at 0,
                    // and non-numeric text makes int.Parse throw.
                    XmlElement elem =
                        (XmlElement)attrNode.SelectSingleNode(field.Name.Replace("_cm", "").Replace("_kg", ""));
                    if (elem != null)
                        field.SetValue(boxed, int.Parse(elem.InnerText));
                }
            }

            this = (VehicleSpec)boxed;

            // Loads are imported only after the boxed copy is written back, since
            // ImportLoadInfoFromXml writes to this directly and would otherwise be overwritten.
            XmlNode LoadsNode = attrNode.SelectSingleNode("LoadInfo");
            if (LoadsNode != null)
                ImportLoadInfoFromXml(LoadsNode);
        }

        void ImportLoadInfoFromXml(XmlNode node)
        {
            // Each Load child takes the next index from 0 in document order. Its Type and Amount
            // attributes are required, and a 21st load throws from the range check.
            XmlNodeList list = node.SelectNodes("Load");
            int count = 0;
            foreach (XmlNode n in list)
            {
                XmlElement e = n as XmlElement;
                LoadType type = (LoadType)Enum.Parse(typeof(LoadType), e.SelectSingleNode("@Type|@type").Value, true);
                uint kg = uint.Parse(e.SelectSingleNode("@Amount|@amount").Value);
                SetLoadInfo(count, type, kg);
                count++;
            }
        }

        XmlNode ExportLoadInfoToXml(XmlDocument doc)
        {
            XmlElement n = doc.CreateElement("LoadInfo");
            LoadType type;
            uint kg;
            // Writes only slots below LoadCount whose type is not None, so empty slots vanish and
            // the remaining loads are renumbered from 0 on re-import.
            for (int i = 0; i < LoadCount; i++)
            {
                GetLoadInfo(i, out type, out kg);
                if (type != LoadType.None)
                {
                    XmlElement load = doc.CreateElement("Load");
                    load.SetAttribute("Type", type.ToString());
                    load.SetAttribute("Amount", kg.ToString());
                    n.AppendChild(load);
                }
            }
            return n;
        }

        public void ToXml(XmlNode parent)
        {
            // parent must be a node inside a document, because an XmlDocument's own OwnerDocument
            // is null.
            XmlDocument doc = parent.OwnerDocument;

            XmlElement node = doc.CreateElement("VehicleSpec");
            node.SetAttribute("Type", VehicleType.ToString());
            node.AppendChild(ExportLoadInfoToXml(doc));
            parent.AppendChild(node);

            FieldInfo[] fields = typeof(VehicleSpec).GetFields();

            foreach (FieldInfo field in fields)
            {
                if (field.FieldType == typeof(int) && !field.IsLiteral)
                {
                    int val = (int)field.GetValue(this);
                    // Zero and negative values are omitted, so on import they come back as 0.
                    if (val > 0)
                    {
                        XmlElement elem = doc.CreateElement(field.Name.Replace("_cm", "").Replace("_kg", ""));
                        elem.InnerText = val.ToString();
                        node.AppendChild(elem);
                    }
                }
            }
        }

        public override int GetHashCode()
        {
            // Starts from the type's hash and, for each component, multiplies by 17 then adds that
            // component's hash. With no non-empty loads, the first step gives typeHash * 17 +
            // Height_cm. Loads whose type is None add nothing, and the int fields follow in
            // declaration order.
            int hash = VehicleType.GetHashCode();
            uint kg;
            LoadType type;
            for (int i = 0; i < LoadCount; i++)
            {
                GetLoadInfo(i, out type, out kg);
                if (type != LoadType.None)
                {
                    hash *= 17;
                    hash += type.GetHashCode();
                    hash *= 17;
                    hash += kg.GetHashCode();
                }
            }
            hash *= 17;
            hash += Height_cm.GetHashCode();
            hash *= 17;
            hash += Width_cm.GetHashCode();
            hash *= 17;
            hash += Length_cm.GetHashCode();
            hash *= 17;
            hash += MaxTrailerLength_cm.GetHashCode();
            hash *= 17;
            hash += TractorLength_cm.GetHashCode();
            hash *= 17;
            hash += KingpinToLastAxle_cm.GetHashCode();
            hash *= 17;
            hash += KingpinToMiddleOfLastTandem_cm.GetHashCode();
            hash *= 17;
            hash += KingpinToEnd_cm.GetHashCode();
            hash *= 17;
            hash += GrossWeight_kg.GetHashCode();
            hash *= 17;
            hash += MaxAxleWeight_kg.GetHashCode();
            hash *= 17;
            hash += UnladenWeight_kg.GetHashCode();
            hash *= 17;
            hash += MaxTandemAxleWeight_kg.GetHashCode();
            hash *= 17;
            hash += MaxTridemAxleWeight_kg.GetHashCode();
            hash *= 17;
            hash += WeightPerInchWidthOfTire_kg.GetHashCode();
            hash *= 17;
            hash += NumberOfAxles.GetHashCode();
            hash *= 17;
            hash += NumberOfAxlesOnTrailers.GetHashCode();
            hash *= 17;
            hash += NumberOfWheels.GetHashCode();
            hash *= 17;
            hash += NumberOfTrailers.GetHashCode();
            return hash;
        }
    }
}
