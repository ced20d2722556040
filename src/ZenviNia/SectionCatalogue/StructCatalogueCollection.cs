/*
 * Lazily loads a sorted catalogue of register collections and prints it as an indented outline.
 * The property and getTitles each call fillCatalogueCollection only while the backing dictionary
 * is null, so later calls reuse it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using ZenviNia.Structure.Props;

namespace ZenviNia.SectionCatalogue
{
	public partial class StructCatalogueCollection
	{
		internal void fillFunction()
		{
		}

        SortedDictionary<string, StructRegCollection> mStrCatRegCollections;
        internal SortedDictionary<string, StructRegCollection> mRegCollections
        {
            get
            {
                // Loading waits for first access; if filling leaves the field null, null is
                // returned.
                if (mStrCatRegCollections == null)
                    fillCatalogueCollection();
                return mStrCatRegCollections; 
            }
        }

        public void getTitles()
        {
            string strOut = "";

            if (mStrCatRegCollections == null)
                fillCatalogueCollection();
            // SortedDictionary yields collections in ascending key order, so the outline follows
            // keys, not titles.
            foreach (StructRegCollection regCollList in mStrCatRegCollections.Values)
            {
                strOut += regCollList.mStrTitle + "\n";
                foreach (StructPropCollection profCol in regCollList.profileList.Values)
                {
                    // Six and nine spaces nest profiles and sections under their collection's
                    // title line.
                    strOut += "      " + profCol.mStrTitle + "\n";
                    foreach (StructBaseProperties props in profCol.mSectLib.Values)
                    {
                        strOut += "         " + props.Title + "\n";
                    }
                }
            }
            ggBasic.printMessage(strOut);
        }
    }
}
