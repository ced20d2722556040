/*
 * Checks the unlicensed state. The licence request and update commands are refused and leave the
 * licence not valid, and baking a large model prints a notice and draws only part of the model.
 */
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Xunit;

namespace ZenviNia.Tests
{
    public class LicenseTests : HostTest
    {
        [Fact]
        public void RequestAndUpdateAreRefused()
        {
            string output = Capture(() =>
            {
                Assert.Equal(Result.Failure, Run("ggMicrostranZZLicenseRequest"));
                Assert.Equal(Result.Failure, Run("ggMicrostranZZLicenseUpdate"));
            });
            Assert.Contains("request for ggRhinoMicrstran refused", output);
            Assert.Contains("update for ggRhinoMicrstran refused", output);
            Assert.NotEqual(LicenseManager.Status.Valid, LicenseManager.licenseStatus());
        }

        [Fact]
        public void UnlicensedBakeDrawsAtMost150NodesAndMembers()
        {
            // Builds 200 nodes along X and 200 members closing a ring, the last running from node
            // 200 back to node 1, so both counts pass the 150 that an unlicensed bake draws.
            Read(Enumerable.Range(1, 200).Select(i => "#24854 " + i + " " + i + " 0 0")
                .Concat(Enumerable.Range(1, 200).Select(i => "#24899 " + i + " " + i + " " + (i % 200 + 1) + " #25022 1 1")));
            string output = Capture(() => Util.mModel.bakeGeometry(Doc));
            Assert.Contains("#2879150#2285", output);
            Assert.Equal(150, Doc.Objects.OfType<PointObject>().Count());
            Assert.Equal(150, Doc.Objects.OfType<CurveObject>().Count());
        }
    }
}
