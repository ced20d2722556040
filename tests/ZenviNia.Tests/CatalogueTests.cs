/*
 * Checks the section catalogue. Its printed title listing must nest regions, section families and
 * sections in key order. Parsing a known section name must give that section's catalogue values,
 * and parsing an unknown name must give only the name, with zero area.
 */
using Xunit;
using ZenviNia.SectionCatalogue;
using ZenviNia.Structure.Props;

namespace ZenviNia.Tests
{
    public class CatalogueTests : HostTest
    {
        [Fact]
        public void TitlesListRegionsFamiliesAndSectionsInKeyOrder()
        {
            string output = Capture(() => new StructCatalogueCollection().getTitles());
            Assert.StartsWith("Australia\n      SHS\n         100x100x3.0SHS\n         100x100x4.0SHS\n      UB\n         250UB31.4\n", output);
            Assert.Contains("Europe\n      HEA\n         HEA200\n         HEA300\n      IPE\n         IPE200\n", output);
        }

        [Fact]
        public void ParseGivesCatalogueValuesOrTheNameAlone()
        {
            StructBaseProperties known = StructBaseProperties.Parse("IPE300"), unknown = StructBaseProperties.Parse("XYZ99");
            Assert.Equal(new[] { 0.005381, 8.356E-05, 6.038E-06, 2.012E-07 }, new[] { known.Area, known.Iyy, known.Izz, known.J });
            Assert.Equal("XYZ99", unknown.Title);
            Assert.Equal(0, unknown.Area);
        }
    }
}
