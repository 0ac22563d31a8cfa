using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace TIFFStitch.Tests
{
    public class ProgramTests
    {
        //pages.tif: 30x12 red, 40x10 green, 20x14 blue, each with a dark strip along its bottom 4 rows
        const String INPUT = "pages.tif";

        //run the program as a user does and return what it printed
        static String Run(params String[] args)
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            AppDomain.CurrentDomain.ExecuteAssembly("TIFFStitch.exe", args);
            return output.ToString();
        }

        static String TempTiff()
        {
            // a fresh name per test, so a file left from another run never satisfies the asserts
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tif");
        }

        [Fact]
        public void DefaultCropStitchesPagesBelowEachOther()
        {
            String outputFile = TempTiff();
            Run(INPUT, outputFile);
            using (Bitmap result = new Bitmap(outputFile))
            {
                //as wide as the widest page, every page adds its height + 20 - 4
                Assert.Equal(40, result.Width);
                // 12 + 10 + 14 + 3 * 16 = 84 rows
                Assert.Equal(12 + 10 + 14 + 3 * (20 - 4), result.Height);
                //every page starts where the previous one ended plus the offset
                Assert.Equal(Color.Red.ToArgb(), result.GetPixel(0, 0).ToArgb());
                // green starts at 12 + 16 = 28, and column 39 is its last column since it is the
                // widest page
                Assert.Equal(Color.FromArgb(0, 160, 0).ToArgb(), result.GetPixel(39, 28).ToArgb());
                // blue starts at 28 + 10 + 16 = 54
                Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(0, 54).ToArgb());
                //the annotation strip under each page is cut off
                Assert.Equal(Color.White.ToArgb(), result.GetPixel(0, 8).ToArgb());
                Assert.Equal(Color.White.ToArgb(), result.GetPixel(0, 34).ToArgb());
                Assert.Equal(Color.White.ToArgb(), result.GetPixel(0, 64).ToArgb());
            }
        }

        [Fact]
        public void ThirdArgumentSetsTheCrop()
        {
            String outputFile = TempTiff();
            Run(INPUT, outputFile, "2");
            using (Bitmap result = new Bitmap(outputFile))
            {
                // 36 + 3 * 18 = 90 rows
                Assert.Equal(12 + 10 + 14 + 3 * (20 - 2), result.Height);
            }
        }

        [Fact]
        public void WrongArgumentCountPrintsUsage()
        {
            String outputFile = TempTiff();
            String printed = Run(outputFile);
            Assert.StartsWith("Usage: TIFFStitch.exe", printed);
            // the temp path was the only argument, so usage must leave it unwritten
            Assert.False(File.Exists(outputFile));
        }
    }
}
