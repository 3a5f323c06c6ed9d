/*
 * Command-line entry point that decodes the image file named by the first argument against every
 * configured barcode format and prints the text of each result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZXing;
using System.IO;

namespace QRCode
{
    class Program
    {
        static void Main(string[] args)
        {
            // Nothing runs when no argument is given or the file does not exist.
            if (args.Length > 0)
            {
                string Filename = args[0];
                if (File.Exists(Filename))
                {
                    List<Result> rsl = multiDecoder.decode(new Bitmap(Filename));
                    Console.WriteLine("All calculations are complete.");
                    Console.WriteLine("");
                    foreach (Result r in rsl)
                    {
                        Console.WriteLine(r.Text);
                    }
                    // Keeps the console open until a key is pressed.
                    Console.ReadKey();
                }
            }
        }
    }
}
