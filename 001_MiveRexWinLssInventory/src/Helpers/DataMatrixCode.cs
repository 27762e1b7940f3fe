/*
 * Splits a scanned code string into product code, expiry, serial and lot, stored as strings on a
 * DataMatrixCode. ParseDataMatrix walks the text left to right with currentIndex, reading a
 * two-character indicator and then its field. Variable-length fields end at character 29 or at the
 * end of the text, and currentSegment caps the number of fields read. Fields never read keep the
 * empty strings set by the constructor. Each step is logged through Debug.WriteString.
 */
using System;

namespace MiveRex.WinLssInventory.Helpers
{
    public class DataMatrixCode    {
        public string SerialNumber { get; set; }
        public string ProductCode { get; set; }
        public string Expiration { get; set; }

        public string Lot { get; set; }

        public bool IsParsed { get; set; }

        /// <summary>
        /// Reads two-character indicators from the start: 01 is a 14-character product code, 17 is
        /// a 6-character expiry kept as raw text, and 21 (serial) and 10 (lot) have variable
        /// length. At most four fields are read. An unknown indicator, or a fixed-length field cut
        /// short at the end, stops parsing and returns whatever was read so far.
        /// </summary>
        public static DataMatrixCode ParseDataMatrix(string datamatrix)
        {
            Debug.WriteString($"[winlss] DatamatrixCode.cs ParseDataMatrix input {datamatrix}");

            var result = new DataMatrixCode();
            bool isDone = false;
            int currentIndex = 0;
            int maxSegments = 4;
            int currentSegment = 0;
            // The input must hold at least one character, because an empty string fails on this
            // index. Only a single leading character 29 is removed.
            if (datamatrix[0] == 29) {
                // string starts with this weird character, remove it for the sake of our agreed protocol.
                datamatrix = datamatrix.Substring(1);
            }
            do
            {
                var applicationIndicator = "";

                Debug.WriteString($"[winlss] DatamatrixCode.cs ParseDataMatrix currentIndex{currentIndex}datamatrix.Length{datamatrix.Length}");
                if (currentIndex == datamatrix.Length)
                {
                    Debug.WriteString($"[winlss] DatamatrixCode.cs datamatrix end reached. Length {datamatrix.Length}");
                    break;
                }

                // After four fields isDone is set, and continue jumps to the while test, which
                // ends the loop, so any trailing text is ignored.
                if (currentSegment == maxSegments) {
                    isDone = true;
                    continue;
                }

                // Near the end this can give a one-character indicator. That matches no branch, so
                // the else returns before the advanced currentIndex is used.
                applicationIndicator = datamatrix.Substring(currentIndex, Math.Min(2, datamatrix.Length - currentIndex));
                currentIndex += 2;

                // If fewer than 14 characters follow, 01 matches none of the branches and parsing
                // stops at the else. A second 01 later in the text overwrites the first value and
                // still counts toward the four fields.
                if (applicationIndicator== "01" && currentIndex + 14 <= datamatrix.Length)
                {
                    Debug.WriteString("[winlss] DatamatrixCode.cs ParseDataMatrix 01 found");
                    // Example: text 0101234567890128 gives indicator 01 and product code
                    // 01234567890128, which the check below cuts to 1234567890128; only one
                    // leading zero is removed.
                    result.ProductCode = datamatrix.Substring(currentIndex, 14);
                    currentIndex += 14;
                    currentSegment++;
                    // turns out those gtins arrive with a leading 0, but my product dictionary does not have that... so I cut it manually here
                    if (result.ProductCode.StartsWith("0")) {
                        result.ProductCode = result.ProductCode.Substring(1);
                    }

                    Debug.WriteString($"[winlss] DatamatrixCode.cs ParseDataMatrix result.ProductCode {result.ProductCode}");
                }
                else if (applicationIndicator == "21")
                {
                    // The serial is cut at a separator only when it will not be the fourth field.
                    // As the fourth field it takes the rest of the text, separators included, so
                    // with three fields already read, 21AB followed by character 29 and CD yields
                    // a five-character serial.
                    if (currentSegment +1 < maxSegments) {
                        Debug.WriteString("[winlss] DatamatrixCode.cs ParseDataMatrix 21 found");
                        var isTargetCharFound = false;
                        var theSize = 0;
                        // theSize counts the characters before the first character 29. With none
                        // it becomes the length of the rest of the text, and 21 directly followed
                        // by character 29 gives an empty serial.
                        int tmpIndex = currentIndex;
                        // Wait for the weird displaced character
                        while (isTargetCharFound == false && tmpIndex < datamatrix.Length) {
                            var theChar = datamatrix[tmpIndex];
                            Debug.WriteString($"[winlss] DatamatrixCode.cs ParseDataMatrix read char {theChar}");
                            if (theChar == 29) {
                                Debug.WriteString($"[winlss] DatamatrixCode.cs ParseDataMatrix found the weird char");
                                isTargetCharFound = true;
                            } else {
                                theSize++;
                            }
                            tmpIndex++;
                        }

                        result.SerialNumber = datamatrix.Substring(currentIndex, theSize);
                        currentIndex += theSize;
                        // Skip weird character.
                        if (isTargetCharFound) {
                            // Stepping over the separator puts currentIndex on the next indicator;
                            // otherwise the separator would be read as part of that indicator.
                            currentIndex++;
                        }
                        currentSegment++;

                    } else {
                        Debug.WriteString("[winlss] DatamatrixCode.cs ParseDataMatrix 21 found");
                        result.SerialNumber = datamatrix.Substring(currentIndex, datamatrix.Length - currentIndex);
                        currentIndex += (datamatrix.Length - currentIndex);
                        currentSegment++;
                    }
                    Debug.WriteString($"[winlss] DatamatrixCode.cs ParseDataMatrix result.SerialNumber {result.SerialNumber}");
                }
                else if (applicationIndicator == "17" && currentIndex + 6 <= datamatrix.Length)
                {
                    Debug.WriteString("[winlss] DatamatrixCode.cs ParseDataMatrix 17 found");
                    // The six expiry characters are stored as they come, with no date check. Fewer
                    // than six remaining makes 17 fall through to the else.
                    result.Expiration = datamatrix.Substring(currentIndex, 6);
                    Debug.WriteString($"[winlss] DatamatrixCode.cs ParseDataMatrix result.Expiration {result.Expiration}");
                    currentIndex += 6;
                    currentSegment++;
                }
                else if (applicationIndicator == "10")
                {
                    // The lot follows the same rule as the serial: cut at a separator, or take the
                    // rest of the text when it is the fourth field.
                    if (currentSegment + 1 < maxSegments) {
                        Debug.WriteString("[winlss] DatamatrixCode.cs ParseDataMatrix 10 found");
                        var isTargetCharFound = false;
                        var theSize = 0;
                        int tmpIndex = currentIndex;
                        // Wait for the weird displaced character
                        while (isTargetCharFound == false && tmpIndex < datamatrix.Length) {
                            var theChar = datamatrix[tmpIndex];
                            if (theChar == 29) {
                                Debug.WriteString($"[winlss] DatamatrixCode.cs ParseDataMatrix found the weird char");
                                isTargetCharFound = true;
                            } else {
                                theSize++;
                            }
                            tmpIndex++;
                        }

                        result.Lot = datamatrix.Substring(currentIndex, theSize);
                        currentIndex += theSize;
                        // Skip weird character.
                        if (isTargetCharFound) {
                            currentIndex++;
                        }
                        currentSegment++;

                    } else {
                        Debug.WriteString("[winlss] DatamatrixCode.cs ParseDataMatrix 10 found");
                        result.Lot = datamatrix.Substring(currentIndex, datamatrix.Length - currentIndex);
                        currentIndex += (datamatrix.Length - currentIndex);
                        currentSegment++;
                    }
                    Debug.WriteString($"[winlss] DatamatrixCode.cs ParseDataMatrix result.Lot {result.Lot}");
                }
                else
                {
                    Debug.WriteString($"[winlss] DatamatrixCode.cs Unable to parse {datamatrix} ");
                    // This early return skips the summary logs below; fields read before the
                    // unknown indicator stay set.
                    return result;
                }
            } while (!isDone);
            Debug.WriteString($"[winlss] DatamatrixCode.cs return SerialNumber {result.SerialNumber} ");
            Debug.WriteString($"[winlss] DatamatrixCode.cs return ProductCode {result.ProductCode} ");
            Debug.WriteString($"[winlss] DatamatrixCode.cs return Expiration {result.Expiration} ");
            Debug.WriteString($"[winlss] DatamatrixCode.cs return Lot {result.Lot} ");
            return result;
        }

        /// <summary>
        /// An unparsed field reads as empty, not null.
        /// </summary>
        public DataMatrixCode()
        {
            SerialNumber = "";
            ProductCode = "";
            Expiration = "";
            Lot = "";
        }
    }
}
