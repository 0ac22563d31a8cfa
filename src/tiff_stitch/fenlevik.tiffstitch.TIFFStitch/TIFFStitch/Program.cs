using System;
using System.Collections.Generic;
using System.Drawing;

namespace TIFFStitch
{
    class Program
    {
        //the amount of spacing added for every new tiff page
        public const int ADD_OFFSET = 20;
        //the amount of crop to apply when the cut isn't specified
        public const int BASE_CROP_OFFSET = 4;
        /// <summary>
        /// Two passes over the pages: the first sums the output size, because a Bitmap's size is
        /// fixed when it is created, and the second draws into it.
        /// </summary>
        static void Main(string[] args)
        {
            //check if we are conforming to the console PATTERN
            if (args.Length < 2 || args.Length > 3)
            {
                Console.WriteLine("Usage: TIFFStitch.exe <inputFile> <outputFile> <cropSize>");
                return;
            }
            //input path including file name
            String inputImagePath = args[0];
            //output path including file name
            String outputImagePath = args[1];
            //crop size if specified
            int cropSize = BASE_CROP_OFFSET;
            if (args.Length==3 && args[2] != null)
            {
                // Throws on a non-numeric value. A crop equal to or larger than a page's height
                // gives an empty or negative crop rectangle, and Clone rejects it.
                cropSize = int.Parse(args[2]);

            }
            
            //Load the input image
            Image imageFile;
            //a list of bitmaps to hold each tiff page
            List<Bitmap> imageList = new List<Bitmap>();
            //the final image that will be exported
            Bitmap newBitmap = null;

            Console.Write("Loading image..\t\t\t\t");
            imageFile = Image.FromFile(inputImagePath);
            Console.WriteLine("Done");

            //Get the amount of pages the tiff has
            int tiffFrames = imageFile.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
            // With zero pages both dimensions stay 0, and new Bitmap(0, 0) throws.
            Console.WriteLine("Found TIFF with " + tiffFrames + " pages");

            //The final dimensions of the output image
            int finalWidth = 0, finalHeight = 0;

            //Iterate every page to stich together afterwards
            for (int i = 0; i < tiffFrames; i++)
            {
                //select the tiff page
                imageFile.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, i);
                //find out which frame is the widest. Final width must be equal to that value
                finalWidth = imageFile.Width > finalWidth ? imageFile.Width : finalWidth;
                //Add the height - crop plus a purely aesthetic offset
                finalHeight += imageFile.Height + (ADD_OFFSET - cropSize);
                //just add the image itself without crop for now.
                imageList.Add(new Bitmap(imageFile));
                // Each page adds its height plus (20 - crop). Two 100 px pages with the default
                // crop of 4 give 2 * 116 = 232 rows.
                Console.WriteLine("Updating final dimensions to " + finalHeight + " x " + finalWidth + " pixels.");
                
            }

            //Create a new image with the final dimensions
            newBitmap = new Bitmap(finalWidth, finalHeight);
            //Create a graphics object from the output image
            Graphics g = Graphics.FromImage(newBitmap);
            //paint the entire image white
            g.Clear(Color.White);
            //Keep adding height based on the image +crop
            int stitchedHeight = 0;
            //keep track of total stitched images
            int countOfStitches = 0;
            Console.Write("Stiching images..\t");
            //iterate each of the images to paint them onto the output image.
            foreach (Bitmap img in imageList)
            {
                //create a crop rect with the annotation cut excluded
                Rectangle cropRect = new Rectangle(0, 0,img.Width ,img.Height-cropSize);
                //copy the cropped part of the page
                Bitmap src = img.Clone(cropRect, img.PixelFormat);
                //draw the source image in the new ouput image but vertically adding up by defining a graphics rect
                g.DrawImage(src, new Rectangle(0, stitchedHeight, src.Width, src.Height));
                //for the next image we need to start with the previous height plus the rest of the image + the cut we just removed so we vertically stitch
                stitchedHeight += img.Height + (ADD_OFFSET - cropSize);
                // The step is 20 rows more than the drawn height (100 - 4 = 96 drawn, 116
                // advanced), so every page, the last included, is followed by a 20 px white band.
                // Narrower pages sit at the left edge over white.
                countOfStitches++;
                
                //for the sake of the user give them an update
                Console.Write(countOfStitches + "\t");
            }
            //we no longer need the graphics object, free up its resources
            g.Dispose();
            Console.WriteLine("Done");

            Console.Write("Saving image..\t\t\t\t");
            //save the image to the desired path in tiff format
            newBitmap.Save(outputImagePath, System.Drawing.Imaging.ImageFormat.Tiff);
            Console.WriteLine("Done");
        }
}
}
