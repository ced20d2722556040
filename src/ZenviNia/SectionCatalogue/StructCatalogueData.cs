/*
 * Loads the section catalogue once from XML. XmlSerializer fills only the public Title attributes
 * and the Family and Section lists. fillCatalogueCollection then copies those lists into the
 * internal sorted dictionaries, which nothing else fills. A title that appears twice at one level
 * keeps only its last entry. Every Title must be present, since a null key makes SortedDictionary
 * throw.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using ZenviNia.Structure.Props;

namespace ZenviNia.SectionCatalogue
{
    public partial class StructCatalogueCollection
    {
        // Reads SectionCatalogue.xml beside the plug-in assembly: Region > Family > Section elements,
        // then keys regions, families and sections by title.
        void fillCatalogueCollection()
        {
            // The file is looked up beside the assembly that defines StructCatalogueCollection,
            // not in the working directory.
            string path = Path.Combine(Path.GetDirectoryName(typeof(StructCatalogueCollection).Assembly.Location), "SectionCatalogue.xml");
            List<StructRegCollection> regions;
            using (StreamReader reader = new StreamReader(path))
                regions = (List<StructRegCollection>)new XmlSerializer(typeof(List<StructRegCollection>), new XmlRootAttribute("SectionCatalogue")).Deserialize(reader);
            // Replaced as a whole, so calling this again drops any earlier contents.
            mStrCatRegCollections = new SortedDictionary<string, StructRegCollection>();
            foreach (StructRegCollection region in regions)
            {
                foreach (StructPropCollection family in region.Families)
                {
                    foreach (StructBaseProperties section in family.Sections)
                        family.mSectLib[section.Title] = section;
                    region.profileList[family.mStrTitle] = family;
                }
                mStrCatRegCollections[region.mStrTitle] = region;
            }
        }
    }

    // A region of the catalogue (e.g. a national standard) and its section families.
    [XmlType("Region")]
    public class StructRegCollection
    {
        [XmlAttribute("Title")]
        public string mStrTitle;
        [XmlElement("Family")]
        public List<StructPropCollection> Families = new List<StructPropCollection>();
        /// <summary>
        /// Not serialized, since it is internal; it stays empty until fillCatalogueCollection runs.
        /// </summary>
        internal SortedDictionary<string, StructPropCollection> profileList = new SortedDictionary<string, StructPropCollection>();
    }

    // A family of sections (e.g. UB, IPE).
    public class StructPropCollection
    {
        [XmlAttribute("Title")]
        public string mStrTitle;
        [XmlElement("Section")]
        public List<StructBaseProperties> Sections = new List<StructBaseProperties>();
        /// <summary>
        /// Also filled only by fillCatalogueCollection, keyed by section Title.
        /// </summary>
        internal SortedDictionary<string, StructBaseProperties> mSectLib = new SortedDictionary<string, StructBaseProperties>();
    }
}
