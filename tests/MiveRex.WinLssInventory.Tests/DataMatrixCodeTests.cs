/*
 * Checks how DataMatrixCode splits GS1 strings by application identifier (01 product, 17 expiry,
 * 10 lot, 21 serial), with variable-length fields ending at a group separator, and how
 * BarcodeParser reads pipe-separated lettered fields.
 */
using MiveRex.WinLssInventory.Helpers;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    [Collection("App")]
    public class DataMatrixCodeTests
    {
        /// <summary>
        /// ASCII 29, the GS1 group separator that ends a variable-length field such as a lot or
        /// serial.
        /// </summary>
        const char GS = (char)29;

        [Fact]
        public void ParsesGtinExpiryLotAndSerialAcrossGroupSeparators()
        {
            var code = DataMatrixCode.ParseDataMatrix(GS + "0108594001234567" + "17261231" + "10LOT-7" + GS + "21SN42");

            // The 14-digit field 08594001234567 comes back without its leading zero.
            Assert.Equal("8594001234567", code.ProductCode);
            Assert.Equal("261231", code.Expiration);
            Assert.Equal("LOT-7", code.Lot);
            Assert.Equal("SN42", code.SerialNumber);
        }

        [Fact]
        public void CodeWithoutLotLeavesLotEmptyAndSerialTakesTheRest()
        {
            var code = DataMatrixCode.ParseDataMatrix("0108594001234567" + "21ABC" + GS + "17270630");

            Assert.Equal("8594001234567", code.ProductCode);
            // The serial stops at GS, so the 17 after it is still read as the expiry.
            Assert.Equal("ABC", code.SerialNumber);
            Assert.Equal("270630", code.Expiration);
            Assert.Equal("", code.Lot);
        }

        [Fact]
        public void UnknownIndicatorOrAFieldCutShortStopsAndKeepsWhatWasRead()
        {
            var code = DataMatrixCode.ParseDataMatrix("0108594001234567" + "99XYZ");

            Assert.Equal("8594001234567", code.ProductCode);
            Assert.Equal("", code.Lot);
            Assert.Equal("", code.Expiration);

            // 1727 gives only two of the six expiry digits, so the expiry stays empty.
            var cut = DataMatrixCode.ParseDataMatrix("0108594001234567" + "1727");
            Assert.Equal(("8594001234567", ""), (cut.ProductCode, cut.Expiration));
            Assert.Equal("8594001234567", DataMatrixCode.ParseDataMatrix("0108594001234567" + "1").ProductCode);
        }

        [Fact]
        public void BarcodeParserTakesEachFieldWithoutItsLetter()
        {
            var data = BarcodeParser.Parser("P12-3|T34|V56", "DATAMATRIX");

            // The dash in P12-3 is dropped too, so Part is 123.
            Assert.Equal(("123", "34", "56"), (data.Part, data.Lot, data.Vendor));
        }
    }
}
