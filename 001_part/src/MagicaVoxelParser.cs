using System.Collections.Generic;
using System.IO;
using Unity.Mathematics;
using UnityEngine;

public static class MagicaVoxelParser
{
    public struct CubeWithColor
    {
        public float3 position; public Color32 color;
    }

    /// <summary>
    /// Reads an ASCII PLY point list. Lines up to "end_header" are skipped, and after it only lines
    /// with exactly six space-separated fields count.
    /// </summary>
    public static List<CubeWithColor> ParsePointsFile(string filePath)
    {
        var lines = File.ReadAllLines(filePath);
        var cubes = new List<CubeWithColor>();

        bool endReached = false;
        for (int i = 0; i < lines.Length; i++)
        {
            if (endReached == false)
            {
                if (lines[i] == "end_header")
                    endReached = true;
            }
            else
            {
                string line = lines[i];
                var split = line.Split(' ');

                if (split != null && split.Length == 6)
                {
                    CubeWithColor cube = new CubeWithColor();
                    // The second and third fields are swapped, so the file's third axis becomes
                    // Unity's y.
                    cube.position = new float3(int.Parse(split[0]), int.Parse(split[2]), int.Parse(split[1]));
                    // Alpha is always 0; int.Parse and byte.Parse throw on a malformed field.
                    cube.color = new Color32(byte.Parse(split[3]), byte.Parse(split[4]), byte.Parse(split[5]), 0);
                    cubes.Add(cube);
                }
            }
        }
        return cubes;
    }
}
