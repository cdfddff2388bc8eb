/*
 * Reads five positional arguments (gender, face id, race id, seed and output folder) and passes
 * the first four to PortraitAPIManager.GeneratePortrait, writing the result's front and back
 * sprites as PNG files. It then prints the returned code's gender, version and each section's
 * layer index. Last, it feeds that code alone back into GeneratePortrait.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PortraitAPI.Misc;
using UnityEngine;

namespace PortraitAPI.Example
{
    // The game's part: generates a portrait, writes its images, prints its code and regenerates it from that code.
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Fewer than five arguments prints the usage line and exits with code 1; any arguments
            // past the fifth are ignored.
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: Example <Male|Female> <faceId> <raceId> <seed> <outputFolder>");
                return 1;
            }

            // Creates the folder and any missing parents before the writes below; an existing
            // folder is left as it is.
            Directory.CreateDirectory(args[4]);

            // Note the order: args[1] and args[2] (face id, race id) are split by the Random.
            // int.Parse throws on a non-numeric seed, and the same seed yields the same
            // System.Random sequence.
            PortraitGenerationResult result = PortraitAPIManager.GeneratePortrait(args[0], args[1], new System.Random(int.Parse(args[3])), args[2], new HashSet<string>());
            File.WriteAllBytes(Path.Combine(args[4], "Front.png"), result.Front.texture.EncodeToPNG());
            File.WriteAllBytes(Path.Combine(args[4], "Back.png"), result.Back.texture.EncodeToPNG());

            Console.WriteLine("Code: " + result.Code.Gender + ", version " + result.Code.PortraitAPIVersion);
            foreach (var section in result.Code.CodeSectionDatas)
            {
                Console.WriteLine("  " + section.Key + ": " + section.Value.LayerIndex);
            }

            // Needs no Random and no arguments, so FrontFromCode.png can be compared with
            // Front.png to see what the code alone reproduces.
            PortraitGenerationResult regenerated = PortraitAPIManager.GeneratePortrait(result.Code);
            File.WriteAllBytes(Path.Combine(args[4], "FrontFromCode.png"), regenerated.Front.texture.EncodeToPNG());
            Console.WriteLine("Wrote Front.png, Back.png and FrontFromCode.png to " + args[4]);
            return 0;
        }
    }
}
