/*
 * Builds a scene from an XML parts file. Each Part element gives a name, a 16-number transform
 * and, optionally, vertices and indices. These fill one shared PartSettings object. Reflection
 * then finds a type named by the part namespace plus settings.Name and constructs it with the
 * settings and the scene root; parts whose type is not found are skipped without error.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microbial
{
    public static class SceneLoader
    {
        public static void LoadScene(string partsPath, string partNamespace, GameObject sceneRoot)
        {
            StreamReader sr = File.OpenText(partsPath);
            XDocument xml = XDocument.Load(sr);

            // One instance serves every part. Fields set below are overwritten for each part, but
            // Vertices and Indices are not cleared here when a later part leaves them out.
            PartSettings settings = new PartSettings("");

            var parts = xml.Descendants("Part");
            foreach (var part in parts)
            {
                var partName = part.Element("Name").Value;

                // The 16 values fill M11 through M44 row by row, so translation comes from values
                // 12 to 14 (M41 to M43) in XNA's row-vector layout. Fewer than 16 values throw an
                // exception; extra values are ignored.
                Matrix transform = new Matrix();
                
                var transformString = part.Element("Transform").Value;
                string[] transformStrings = transformString.Split(',');
                float[]  transformFloats  = new float[transformStrings.Length];

                for (int i = 0; i < transformFloats.Length; i++)
                {
                    // Invariant culture makes "1.5" parse the same way whatever the machine's
                    // locale.
                    transformFloats[i] = float.Parse(transformStrings[i].Trim(),
                        CultureInfo.InvariantCulture.NumberFormat);
                }

                transform.M11 = transformFloats[0];
                transform.M12 = transformFloats[1];
                transform.M13 = transformFloats[2];
                transform.M14 = transformFloats[3];
                transform.M21 = transformFloats[4];
                transform.M22 = transformFloats[5];
                transform.M23 = transformFloats[6];
                transform.M24 = transformFloats[7];
                transform.M31 = transformFloats[8];
                transform.M32 = transformFloats[9];
                transform.M33 = transformFloats[10];
                transform.M34 = transformFloats[11];
                transform.M41 = transformFloats[12];
                transform.M42 = transformFloats[13];
                transform.M43 = transformFloats[14];
                transform.M44 = transformFloats[15];

                Vector3 translation, scale;
                Quaternion orientation;
                // Splits the matrix into scale, rotation and translation. For example, 2 on M11,
                // M22 and M33 with (5, 0, -3) in row four gives scale (2, 2, 2), identity
                // orientation and position (5, 0, -3).
                transform.Decompose(out scale, out orientation, out translation);

                // Parse runs before the type lookup below, which reads settings.Name.
                settings.Parse(partName);

                settings.Orientation = orientation;
                settings.Position    = translation;
                settings.Scale       = scale;

                // Vertices
                if (part.Element("Vertices") != null)
                {
                    var vertices = part.Descendants("Vertex");
                    List<Vector3> verticesList = new List<Vector3>();

                    foreach (var vx in vertices)
                    {
                        // Only the first three comma-separated numbers of each Vertex are read, as
                        // X, Y and Z.
                        var strs = vx.Value.Split(',');
                        Vector3 vector = new Vector3();

                        vector.X = float.Parse(strs[0].Trim(),
                            CultureInfo.InvariantCulture.NumberFormat);
                        vector.Y = float.Parse(strs[1].Trim(),
                            CultureInfo.InvariantCulture.NumberFormat);
                        vector.Z = float.Parse(strs[2].Trim(),
                            CultureInfo.InvariantCulture.NumberFormat);
                        
                        verticesList.Add(vector);
                    }

                    settings.Vertices = verticesList.ToArray();
                }

                // Indices
                if (part.Element("Indices") != null)
                {
                    var indices = part.Element("Indices").Value.Split(',');
                    List<int> ints = new List<int>();
                    
                    foreach (var index in indices)
                    {
                        // Blank entries are skipped, so "0,1,2," gives [0,1,2] and "0, ,1" gives
                        // [0,1].
                        if (index.Trim() == "")
                        {
                            continue;
                        }
                        ints.Add(int.Parse(index.Trim()));
                    }
                    settings.Indices = ints.ToArray();
                }

                // Without an assembly name, Type.GetType searches the calling assembly and the
                // core library; a null result skips the part.
                Type partType = Type.GetType(partNamespace + "." + settings.Name);

                if (partType != null)
                {
                    // A type that is found must have a public constructor taking (PartSettings,
                    // GameObject); it receives the shared settings and sceneRoot.
                    var partConstructor = partType.GetConstructor(new Type[] { typeof(PartSettings), typeof(GameObject) });
                    partConstructor.Invoke(new object[] { settings, sceneRoot });
                }
            }

            sr.Close();
        }
    }
}
