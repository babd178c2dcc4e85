/*
 * Checks CLicenseManager with xunit: assigning Features appends rather than replaces, and
 * ClearFeatures empties the list but leaves it usable. Dispose may be called twice, GetErrorCode
 * maps negative codes, and CreateException fills each field. Each test creates its own manager and
 * disposes it.
 */
using System;
using System.Collections;
using custom_exception;
using flex_licensing;
using Xunit;

namespace tests
{
    public class CLicenseManagerTests
    {
        [Fact]
        public void FeaturesExtendClearAndRelease()
        {
            CLicenseManager manager = new CLicenseManager();
            manager.Features = new ArrayList { "CAD_BASE", "CAD_PRO" };
            // This second assignment adds CAD_NET after the first two names instead of replacing
            // them.
            manager.Features = new ArrayList { "CAD_NET" };
            Assert.Equal(new ArrayList { "CAD_BASE", "CAD_PRO", "CAD_NET" }, manager.Features);

            manager.ClearFeatures();
            Assert.Empty(manager.Features);
            manager.Features = new ArrayList { "CAD_VIEW" };
            Assert.Equal(new ArrayList { "CAD_VIEW" }, manager.Features);

            manager.Dispose();
            // A second Dispose must not throw.
            manager.Dispose();
        }

        [Fact]
        public void FeaturesRejectANonStringItem()
        {
            CLicenseManager manager = new CLicenseManager();
            Assert.Throws<InvalidCastException>(() => manager.Features = new ArrayList { "CAD_BASE", 5 });
            manager.Dispose();
        }

        [Fact]
        public void GetErrorCodeMapsFlexlmCodesByPositionFrom3281()
        {
            CLicenseManager manager = new CLicenseManager();
            Assert.Equal(3281, manager.GetErrorCode(-1));
            Assert.Equal(3285, manager.GetErrorCode(-5));
            Assert.Equal(3450, manager.GetErrorCode(-170));
            // The asserted codes -1, -5 and -170 give 3280 plus their magnitude; -600 continues
            // the numbering at 3451 and -602 at 3453.
            Assert.Equal(3451, manager.GetErrorCode(-600));
            Assert.Equal(3453, manager.GetErrorCode(-602));
            manager.Dispose();
        }

        [Fact]
        public void GetErrorCodePassesZeroAndUnknownCodesThrough()
        {
            CLicenseManager manager = new CLicenseManager();
            Assert.Equal(0, manager.GetErrorCode(0));
            Assert.Equal(7, manager.GetErrorCode(7));
            // -171 lies between the mapped codes, so it comes back unchanged like 0 and 7.
            Assert.Equal(-171, manager.GetErrorCode(-171));
            manager.Dispose();
        }

        [Fact]
        public void CreateExceptionCarriesTheMappedNumberSourceFunctionAndTrace()
        {
            CLicenseManager manager = new CLicenseManager();
            CCustomException exception = manager.CreateException(-5, "Checkout", "trace");
            Assert.Equal(3285u, exception.Number);
            // Source is fixed to "flex_licensing", and Function prefixes the given name with
            // "CLicenseManager, ".
            Assert.Equal("flex_licensing", exception.Source);
            Assert.Equal("CLicenseManager, Checkout", exception.Function);
            Assert.Equal("trace", exception.Trace);
            manager.Dispose();
        }
    }
}
