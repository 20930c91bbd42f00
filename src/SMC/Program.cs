/*
 * Converts between Wavefront .obj meshes and a JSON blueprint format, in both directions, from an
 * interactive console. Main asks for a path and sends .obj files to LoadOBJ and .blueprint files
 * to LoadBlueprint. LoadOBJ parses the triangles into the static lists in OBJ and turns them into
 * text chunks for points, shared points and faces. It then calls SaveFiles, which asks for a
 * faction folder and a file name and writes those chunks between the fixed fragments in OBJ.
 * LoadBlueprint goes the other way and writes one .obj per compartment under an Exports folder,
 * while any exception ends in Main's catch, which writes an error log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using System.Reflection;

namespace smc
{
    class Program
    {
        /// <summary>
        /// Shown in the title line and written into the header comment of every exported .obj.
        /// </summary>
        public static string version = "v0.2.6";
        /// <summary>
        /// Number of shared-point groups built by LoadOBJ, shown again in the info box from
        /// SaveFiles.
        /// </summary>
        public static int SPcount = 0;
        /// <summary>
        /// Face error flag whose sign picks Main's error message: LoadOBJ increments it before
        /// throwing on a face with more than three corners and decrements it before throwing on
        /// fewer, so positive means non-triangles and negative means loose points.
        /// </summary>
        public static int fErrors = 0;

        static void Main(string[] args)
        {
            try
            {
                // Window and buffer sizing is only supported on Windows, so other platforms keep
                // their terminal size.
                if (OperatingSystem.IsWindows())
                {
                    Console.SetWindowSize(101, 36);
                    Console.SetBufferSize(101, 36);
                }

                Console.ForegroundColor = ConsoleColor.Green;
                string s = "Sprocket Mesh Converter - " + version + ". By Alvenia.";
                // Centers the title: with a 101-column window and a 40-character title the cursor
                // starts at 50 - 20 = 30.
                Console.CursorLeft = (Console.WindowWidth / 2) - (s.Length / 2);
                Console.WriteLine(s);
                Console.ForegroundColor = ConsoleColor.White;
                string fileAt = "";
                // Repeats until the path names an existing file with an .obj or .blueprint
                // extension; any other file leaves fileAt empty and the prompt is redrawn on row
                // 2.
                while (!File.Exists(fileAt))
                {
                    Console.CursorVisible = true;

                    string msg = "File location: ";
                    Console.SetCursorPosition(0, 2);
                    Console.Write(msg);
                    // Blanks out the previous answer before the cursor moves back to just after
                    // the label.
                    Console.Write("                                                    ");
                    Console.SetCursorPosition(msg.Length, 2);
                    // Quotes are removed so that a quoted path still resolves, and backslashes
                    // become forward slashes.
                    string path = Console.ReadLine().Replace("\\", "/").Replace("\"", "");

                    // The extension check is case-sensitive, so only a lowercase .obj matches; the
                    // file name without .obj becomes the default output name in SaveFiles.
                    if (File.Exists(path) && new FileInfo(path).Extension == ".obj")//if file exists
                    {
                        fileAt = path;
                        OBJ.name = new FileInfo(path).Name.Replace(".obj", "");
                    }

                    if (File.Exists(path) && new FileInfo(path).Extension == ".blueprint")//if file exists
                    {
                        fileAt = path;
                    }
                }
                Console.CursorVisible = false;
                Console.WriteLine("");

                // The loop above only exits with one of the two accepted extensions, so exactly
                // one branch runs.
                if (new FileInfo(fileAt).Extension == ".obj")
                {
                    LoadOBJ(fileAt);
                }
                else if (new FileInfo(fileAt).Extension == ".blueprint")
                {
                    LoadBlueprint(fileAt);
                }
            }
            catch (Exception ex)
            {
                // The log goes beside the executing assembly, not into the working directory.
                string errorLog = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "errorLog.txt");
                Console.Clear();
                Console.SetCursorPosition(0, 0);
                Console.ForegroundColor = ConsoleColor.Red;
                // Exactly one message prints, chosen by the sign of fErrors as set just before
                // LoadOBJ throws; any other exception leaves it at zero.
                if (fErrors == 0)
                {
                    Console.WriteLine("Oh no! Something happened. An error log has been created.");
                }
                if (fErrors > 0)
                {
                    Console.WriteLine("Your model isn't made out of triangles >:(");
                }
                if (fErrors < 0)
                {
                    Console.WriteLine("Your model has loose points >:(");
                }
                
                // Clears any previous log, then appends the exception and the sizes of the lists
                // and text chunks built so far, which shows how far the conversion got.
                File.WriteAllText(errorLog, "");
                File.AppendAllText(errorLog, ex.ToString());
                File.AppendAllText(errorLog, Environment.NewLine + string.Format("vertex[] vertices.count: {0}", OBJ.vertices.Count));
                File.AppendAllText(errorLog, Environment.NewLine + string.Format("face[] faces.count: {0}", OBJ.faces.Count));
                File.AppendAllText(errorLog, Environment.NewLine + string.Format("string[] f.count: {0}", OBJ.f.Count));
                for (int i = 0; i < OBJ.f.Count; i++)
                {
                    File.AppendAllText(errorLog, Environment.NewLine + string.Format("    string[] f[i].length: {0}", OBJ.f[i].Length));
                }
                File.AppendAllText(errorLog, Environment.NewLine + string.Format("string[] v.length: {0}", OBJ.v.Count));
                for (int i = 0; i < OBJ.v.Count; i++)
                {
                    File.AppendAllText(errorLog, Environment.NewLine + string.Format("    string[] v[i].length: {0}", OBJ.v[i].Length));
                }
            }
            // Reached after both success and failure, so the console stays open until a line is
            // entered.
            Console.WriteLine("");
            Console.WriteLine("Press any key to exit.");
            Console.CursorVisible = true;
            Console.ReadLine();
        }

        /// <summary>
        /// Works in two passes. First it parses the v and f lines into OBJ.vertices and OBJ.faces,
        /// updating counters on rows 4 and 5. Then it expands every face into three vertices of its
        /// own, builds the points, face map and shared-point chunks in OBJ.v, OBJ.f and
        /// OBJ.sharedPoints, and calls SaveFiles.
        /// </summary>
        static void LoadOBJ(string file)
        {
            if (File.Exists(file))//if file exists
            {
                string[] raw = File.ReadAllLines(file);

                // Reset so that the catch in Main can tell a face error from any other failure.
                fErrors = 0;
                StringBuilder facesSB = new StringBuilder();
                List<string> temp = new List<string>();

                Console.SetCursorPosition(0,4);
                Console.Write("0 Vertices Loaded.");
                Console.SetCursorPosition(0,5);
                Console.Write("0 Faces loaded. ");
                Console.ForegroundColor = ConsoleColor.Green;
                Console.Write(fErrors.ToString() + " Errors. ");
                Console.ForegroundColor = ConsoleColor.White;

                for (int i = 0; i < raw.Length; i++)//for every object in the .obj file
                {
                    if (raw[i].Length != 0)
                    {
                        Console.ForegroundColor = ConsoleColor.White;
                        //get vertices
                        if (raw[i][0] == 'v' && raw[i][1] == ' ')//if vertex found
                        {
                            // A line such as "v 1.5 2 3" becomes "1.5/2/3" and splits into three
                            // items; a double space yields an empty item that float.Parse rejects,
                            // and the invariant culture requires a dot as the decimal separator.
                            string[] numbers = raw[i].Substring(1).Trim().Replace(" ", "/").Split('/');
                            // Only the first three items are read, so any further values on the
                            // line are ignored.
                            OBJ.vertices.Add(new vertex(
                                -float.Parse(numbers[0], CultureInfo.InvariantCulture.NumberFormat),
                                float.Parse(numbers[1], CultureInfo.InvariantCulture.NumberFormat),
                                float.Parse(numbers[2], CultureInfo.InvariantCulture.NumberFormat)));//converts from right to left handed coordinates

                            Console.SetCursorPosition(0, 4);
                            Console.Write(OBJ.vertices.Count.ToString() + " Vertices Loaded.");
                        }
                        //get faces
                        else if (raw[i][0] == 'f' && raw[i][1] == ' ')//if face found
                        {
                            // Slashes and spaces both become separators, so "f 1/1/1 2/2/2 3/3/3"
                            // or "f 1//1 2//2 3//3" splits into nine items with each corner's
                            // position index at items 0, 3 and 6.
                            string[] ids = raw[i].Substring(1).Trim().Replace(" ", "/").Split('/');
                            // Exactly nine items means three corners written with three fields
                            // each; bare indices like "f 1 2 3" give three items and count as
                            // loose points, and a quad with three fields per corner gives twelve
                            // and counts as non-triangular.
                            if (ids.Length == 9)
                            {
                                // Math.Abs drops any sign and subtracting 1 turns the 1-based
                                // index into a 0-based one, so "f 4/1/1 5/1/1 6/1/1" refers to
                                // vertices 3, 4 and 5; the Face constructor looks them up at once,
                                // so those v lines must come earlier in the file.
                                OBJ.faces.Add(new Face(
                                    Math.Abs(int.Parse(ids[0])) - 1,
                                    Math.Abs(int.Parse(ids[3])) - 1,
                                    Math.Abs(int.Parse(ids[6])) - 1));

                                Console.SetCursorPosition(0, 5);
                                Console.Write(OBJ.faces.Count.ToString() + " Faces loaded. ");

                                string newFace = ",[" + (Math.Abs(int.Parse(ids[0])) - 1).ToString() + "," + (Math.Abs(int.Parse(ids[3])) - 1).ToString() + "," + Math.Abs(int.Parse(ids[6]) - 1).ToString() + "]";

                                if (facesSB.Length + newFace.Length < facesSB.Capacity)
                                {
                                    facesSB.Append(newFace);
                                }
                                else
                                {
                                    temp.Add(facesSB.ToString());
                                    facesSB.Append(newFace);
                                }

                                if (i == raw.Length - 1)
                                {
                                    temp.Add(facesSB.ToString());
                                }

                                // Repaints the error count in green or red just after the face
                                // counter written on row 5.
                                if (fErrors == 0)
                                {
                                    Console.ForegroundColor = ConsoleColor.Green;
                                }
                                else
                                {
                                    Console.ForegroundColor = ConsoleColor.Red;
                                }
                                Console.Write(fErrors.ToString() + " Errors. ");
                                Console.ForegroundColor = ConsoleColor.White;
                            }
                            else
                            {
                                if (ids.Length > 9)
                                {
                                    fErrors++;
                                    throw new InvalidOperationException("Loaded model included non triangle polygons.");
                                }
                                else if (ids.Length < 9)
                                {
                                    fErrors--;
                                    throw new InvalidOperationException("Loaded model included loose points and/or edges.");
                                }
                            }
                        }
                        if (fErrors == 0)
                        {
                            Console.ForegroundColor = ConsoleColor.Green;
                        }
                        else 
                        {
                            Console.ForegroundColor = ConsoleColor.Red;
                        }
                    }
                }
                Console.ForegroundColor = ConsoleColor.White;
                Console.WriteLine(" ");
                Console.WriteLine("Loading Done.");
                Console.WriteLine(" ");

                //generate sprocket file
                facesSB = new StringBuilder();
                // Second pass: the face text from the first pass is dropped and all output text is
                // rebuilt from OBJ.faces.
                StringBuilder vSB = new StringBuilder();
                // Each Face already holds references to its own vertex objects, so the parsed list
                // can be cleared and refilled with three new vertices per face, at indices 3i,
                // 3i+1 and 3i+2 for face i.
                OBJ.vertices.Clear();

                string vertexTotal = (OBJ.faces.Count() * 3).ToString();//face count, aka verticecount in list

                for (int i = 0; i < OBJ.faces.Count; i++)//for every face
                {
                    // Coordinates are joined with '/' and use the current culture's number format;
                    // the final Replace turns decimal commas into dots and then slashes into
                    // commas, so in a comma-decimal culture "/-1,5/2/0" becomes ",-1.5,2,0".
                    string v1 = "/" + OBJ.faces[i].a.x.ToString() + "/" + OBJ.faces[i].a.y.ToString() + "/" + OBJ.faces[i].a.z.ToString();
                    string v2 = "/" + OBJ.faces[i].b.x.ToString() + "/" + OBJ.faces[i].b.y.ToString() + "/" + OBJ.faces[i].b.z.ToString();
                    string v3 = "/" + OBJ.faces[i].c.x.ToString() + "/" + OBJ.faces[i].c.y.ToString() + "/" + OBJ.faces[i].c.z.ToString();
                    if (vSB.Length + v1.Length + v2.Length + v3.Length < int.MaxValue)
                    {
                        // Corners go out as a, c, b, in the same order as the vertex objects added
                        // below; swapping two corners reverses the winding, which offsets the
                        // reversal caused by negating x on load.
                        vSB.Append(v1);
                        vSB.Append(v3);
                        vSB.Append(v2);
                    }
                    else
                    {
                        OBJ.v.Add(vSB.ToString());
                        vSB.Clear();
                        vSB.Append(v1);
                        vSB.Append(v3);
                        vSB.Append(v2);
                    }

                    OBJ.vertices.Add(new vertex(OBJ.faces[i].a.x, OBJ.faces[i].a.y, OBJ.faces[i].a.z));
                    OBJ.vertices.Add(new vertex(OBJ.faces[i].c.x, OBJ.faces[i].c.y, OBJ.faces[i].c.z));
                    OBJ.vertices.Add(new vertex(OBJ.faces[i].b.x, OBJ.faces[i].b.y, OBJ.faces[i].b.z));

                    // Face i points at its own three expanded vertices, so face 2 gives
                    // ",[6,7,8]".
                    string newFace = ",[" + Math.Abs(i * 3).ToString() + "," + (Math.Abs(i * 3) + 1).ToString() + "," + (Math.Abs(i * 3) + 2).ToString() + "]";

                    if (facesSB.Length + newFace.Length < int.MaxValue)
                    {
                        facesSB.Append(newFace);
                    }
                    else
                    {
                        OBJ.f.Add(facesSB.ToString());
                        facesSB.Clear();
                        facesSB.Append(newFace);
                    }

                    // On the last face the remaining text is flushed into OBJ.f and OBJ.v, and the
                    // point text gets its separator conversion here.
                    if (i == OBJ.faces.Count - 1)
                    {
                        OBJ.f.Add(facesSB.ToString());
                        OBJ.v.Add(vSB.ToString().Replace(",", ".").Replace("/", ","));
                    }

                    Console.CursorLeft = 0;
                    Console.Write("Vertices: " + OBJ.vertices.Count.ToString() + " / " + vertexTotal);
                }
                // Strips the leading comma that every entry carries, so ",[0,1,2],[3,4,5]" becomes
                // "[0,1,2],[3,4,5]"; if the file has no faces, OBJ.f is empty and this indexing
                // throws into Main's catch.
                OBJ.f[0] = OBJ.f[0].Substring(1);

                OBJ.v[0] = OBJ.v[0].Substring(1);

                Console.WriteLine("");

                StringBuilder sharedPointsSB = new StringBuilder();
                SPcount = 0;
                // Groups expanded vertices that have identical coordinates; the outer loop stops
                // one short of the end, and the flush at i == Count - 2 matches that last
                // iteration.
                for (int i = 0; i < OBJ.vertices.Count - 1; i++)//for every vertex
                {
                    // A disabled vertex already belongs to an earlier group, so it never starts a
                    // group of its own.
                    if (OBJ.vertices[i].enabled == true)
                    {
                        //find sharedpoints
                        StringBuilder sharedSB = new StringBuilder();
                        for (int j = 0; j < OBJ.vertices.Count; j++)//for every other vertex
                        {
                            if (i != j && OBJ.vertices[j].enabled == true)//not self, not already found
                            {
                                // Exact float equality is used, so only corners with identical
                                // coordinates merge, as happens for corners copied from the same
                                // parsed vertex.
                                if (OBJ.vertices[i].x == OBJ.vertices[j].x && OBJ.vertices[i].y == OBJ.vertices[j].y && OBJ.vertices[i].z == OBJ.vertices[j].z)
                                {
                                    // Disabling j stops it from being matched again or from
                                    // starting its own group.
                                    OBJ.vertices[j].enabled = false;//already found

                                    // The group header is written only on the first match, so
                                    // vertices 0, 4 and 9 at one spot yield ",[0,4,9]".
                                    if (sharedSB.ToString() == "")
                                    {
                                        sharedSB.Append(string.Format(",[{0}", i));
                                    }
                                    sharedSB.Append(string.Format(",{0}", j));
                                }
                            }
                        }

                        if (sharedSB.ToString() != "")
                        {
                            sharedSB.Append("]");
                        }
                        else //shared with nothing, add duplicate current
                        {
                            // An isolated vertex 7 still produces a group, ",[7,7]".
                            sharedSB.Append(string.Format(",[{0},{1}]", i, i));
                        }

                        string newSharedPoints = sharedSB.ToString();
                        // SPcount counts groups, not vertices.
                        SPcount++;

                        if (sharedSB.Length + newSharedPoints.Length < int.MaxValue)
                        {
                            sharedPointsSB.Append(newSharedPoints);
                        }
                        else
                        {
                            OBJ.sharedPoints.Add(sharedPointsSB.ToString());
                            sharedPointsSB.Clear();
                            sharedPointsSB.Append(newSharedPoints);
                        }

                        Console.CursorLeft = 0;
                        Console.Write("Sharedpoints: " + SPcount.ToString() + " found.");
                    }
                    // Flushes on the final outer iteration, which is Count - 2 because of the loop
                    // bound.
                    if (i == OBJ.vertices.Count - 2)
                    {
                        OBJ.sharedPoints.Add(sharedPointsSB.ToString());
                    }
                }
                // Removes the leading comma from the first group, as was done for faces and
                // points.
                OBJ.sharedPoints[0] = OBJ.sharedPoints[0].Substring(1);
                Console.WriteLine(Environment.NewLine + "Shading done.");


                // All output chunks are ready at this point; SaveFiles only reads OBJ and the
                // counters.
                SaveFiles();
            }
        }

        /// <summary>
        /// Asks for a faction folder and a file name, then writes the blueprint by appending fixed
        /// fragments and generated chunks in the order the nested JSON needs, and prints a summary.
        /// </summary>
        static void SaveFiles()
        {
            Console.CursorVisible = true;

            // Faction folders sit under the user's documents folder, and the loop below exits only
            // when faction names an existing Compartments folder.
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/My Games/Sprocket/Factions/";
            // Starts as "-", so the first loop check tests that folder before any prompt.
            string factionName = "-";
            string faction = dir + factionName + "/Blueprints/Compartments";
            while (!Directory.Exists(faction))//while faction isn't an existing folder
            {
                string msg = "Faction: ";
                Console.SetCursorPosition(0, 12);
                Console.Write(msg);
                Console.Write("                                                    ");
                Console.SetCursorPosition(msg.Length, 12);
                factionName = Console.ReadLine();//get faction

                // Empty input picks Default: its Compartments folder is used as is, or created if
                // only its Blueprints folder exists; if neither exists, faction is unchanged and
                // the prompt repeats.
                if (factionName == "")//default
                {
                    if (Directory.Exists(dir + "Default/Blueprints/Compartments"))
                    {
                        faction = dir + "Default/Blueprints/Compartments";
                        factionName = "Default";
                    }
                    else
                    {
                        if (Directory.Exists(dir + "Default/Blueprints/"))
                        {
                            Directory.CreateDirectory(dir + "Default/Blueprints/Compartments");
                            faction = dir + "Default/Blueprints/Compartments";
                            factionName = "Default";
                        }
                    }
                }
                else if (Directory.Exists(dir + factionName + "Blueprints/Compartments"))//if faction exists
                {
                    faction = dir + factionName + "/Blueprints/Compartments";
                }
                else
                {
                    // Compartments is only created under an existing Blueprints folder, so a
                    // faction that does not exist makes the prompt repeat.
                    if (Directory.Exists(dir + factionName + "/Blueprints/"))
                    {
                        Directory.CreateDirectory(dir + factionName + "/Blueprints/Compartments");
                        faction = dir + factionName + "/Blueprints/Compartments";
                    }
                }
            }
            faction = faction.Replace("\\", "/");

            string msg2 = "File name: ";
            Console.SetCursorPosition(0, 13);
            Console.Write(msg2);
            Console.SetCursorPosition(msg2.Length, 13);
            // Empty input falls back to the .obj file's name without its extension.
            string path = Console.ReadLine();//get path
            if (path == "")
            {
                path = OBJ.name;
            }
            Console.WriteLine("");
            Console.CursorVisible = false;

            //output file
            File.WriteAllText(faction + "/" + path + ".blueprint", "");
            // WriteAllText creates or empties the file and every fragment after it is appended;
            // the order matters because each *Start fragment begins with "]," to close the
            // previous inner array before opening the next.
            File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.prefix);
            // fileStart opens the escaped inner data string and ends inside its points array,
            // which is where the points chunks go.
            File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.fileStart);

            //vertex lists start
            for (int i = 0; i < OBJ.v.Count; i++)
            {
                File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.v[i]);//save temp into file
            }
            Console.WriteLine("points done.");

            //sharedpoints start
            File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.sharedPointsStart);//save temp into file
            for (int i = 0; i < OBJ.sharedPoints.Count; i++)//foreach sharedpoint set
            {
                File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.sharedPoints[i]);//save temp into file
            }
            Console.WriteLine("sharedPoints done.");

            //thicknessMapping
            StringBuilder thicknessSB = new StringBuilder();
            // Builds a list of 1s: a leading "1" and then ",1" for each expanded vertex, so three
            // vertices give "1,1,1,1".
            string thicknessMap = "1";
            for (int i = 0; i < OBJ.vertices.Count; i++)
            {
                thicknessSB.Append(",1");
            }
            thicknessMap += thicknessSB.ToString();
            File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.thicknessMapStart);//save temp into file
            File.AppendAllText(faction + "/" + path + ".blueprint", thicknessMap);
            Console.WriteLine("thicknessMap done.");

            //faces
            File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.faceMapStart);//save temp into file
            for (int i = 0; i < OBJ.f.Count; i++)
            {
                File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.f[i]);
            }
            Console.WriteLine("faces done.");

            //end
            File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.fileEnd);
            // fileEnd closes the inner object and its string, and suffix then closes the outer
            // object and array.
            File.AppendAllText(faction + "/" + path + ".blueprint", OBJ.suffix);
            // Prints the target path relative to the documents folder; backslashes are converted
            // so the prefix matches the forward-slash faction path.
            Console.WriteLine("Saved compartment \"" + path + "\" in Documents" + faction.Replace(Environment.GetFolderPath(Environment.SpecialFolder.Personal).Replace("\\", "/"), ""));

            Console.WriteLine("");
            //uiframe
            Console.WriteLine("╔══════════════Info══════════════╗");
            // Each row draws an empty bordered line, moves back to column 1 and writes its text
            // over it; text longer than 32 columns runs over the right border.
            Console.Write("║                                ║");
            Console.CursorLeft = 1;
            Console.Write("Name: " + path);
            Console.Write(Environment.NewLine + "║                                ║");
            Console.CursorLeft = 1;
            Console.Write("Saved in faction: " + factionName);
            Console.Write(Environment.NewLine + "╠════════════════════════════════╣");
            Console.CursorLeft = 1;
            Console.Write(Environment.NewLine + "║                                ║");
            Console.CursorLeft = 1;
            Console.Write("Total points: " + OBJ.vertices.Count().ToString());
            Console.Write(Environment.NewLine + "║                                ║");
            Console.CursorLeft = 1;
            Console.Write("Total faces: " + OBJ.faces.Count().ToString());
            Console.Write(Environment.NewLine + "║                                ║");
            Console.CursorLeft = 1;
            Console.Write("Total sharedPoints: " + SPcount.ToString());
            Console.Write(Environment.NewLine + "║                                ║");
            Console.CursorLeft = 1;
            Console.Write("Failed faces: ");
            if (fErrors == 0)
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.Write(fErrors);
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.Write(fErrors);
            }
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine(Environment.NewLine + "╚════════════════════════════════╝");
        }

        /// <summary>
        /// True when path resolves to baseDir itself or to something inside it. Both paths are made
        /// absolute and their trailing separators trimmed, then compared case-insensitively.
        /// Requiring a separator after the base stops "/x/Exports2" from matching "/x/Exports".
        /// </summary>
        private static bool IsWithin(string baseDir, string path)
        {
            string baseFull = Path.GetFullPath(baseDir).TrimEnd('\\', '/');
            string full = Path.GetFullPath(path).TrimEnd('\\', '/');
            return string.Equals(full, baseFull, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(baseFull + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads a blueprint line by line. For each compartment entry before the GMT entry, it
        /// parses the escaped data on the next line into vertex and face lists and writes them as
        /// an .obj under Exports/&lt;blueprint name&gt;/ in the documents folder. It then opens
        /// that folder.
        /// </summary>
        static void LoadBlueprint(string file)
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/My Games/Sprocket/";
            string dir = "Exports/";

            string[] rawFile = File.ReadAllLines(file);

            // i walks rawFile; filesSaved counts the exports and also gives each file a numeric
            // suffix, so compartments that share a name do not overwrite each other.
            int i = 0;
            int filesSaved = 0;

            Console.SetCursorPosition(0, 4);
            Console.Write("0 Vertices Saved.   ");
            Console.SetCursorPosition(0, 5);
            Console.Write("0 Faces Saved.    ");

            string fileName = "";
            if (rawFile[1] == "  \"version\": {")
            {
                fileName = rawFile[5].Substring("    \"name\": \"".Length);
                fileName = fileName.Substring(0, fileName.Length - 2);
            }
            else
            {
                fileName = new FileInfo(file).Name;
            }

            // Scanning stops at the end of the file or at the GMT entry line, so compartments
            // after that line are not exported.
            while (i < rawFile.Length && rawFile[i] != "      \"id\": \"GMT\",")
            {
                // Compartment ids are accepted at either indentation, and the escaped data string
                // for the compartment is expected on the very next line.
                if (rawFile[i] == "      \"id\": \"Compartment\"," || rawFile[i] == "    \"id\": \"Compartment\",")
                {
                    StringBuilder objSB = new StringBuilder();

                    // The text between name\":\" and the last \",\"ID is the compartment name,
                    // used in the .obj header and in the output file name.
                    int cutStart = rawFile[i + 1].IndexOf("name\\\":\\\"") + "name\\\":\\\"".Length;
                    int cutEnd = rawFile[i + 1].LastIndexOf("\\\",\\\"ID");
                    string name = rawFile[i + 1].Substring(cutStart, cutEnd - cutStart);

                    objSB.Append(Environment.NewLine + Environment.NewLine + "#" + Environment.NewLine + "# Object: " + name + Environment.NewLine + "#" + Environment.NewLine);

                    //add points
                    objSB.Append(Environment.NewLine + Environment.NewLine + "# Vertices" + Environment.NewLine);
                    // The points array is a flat list x,y,z,x,y,z,…; it is cut out between its
                    // opening bracket and the start of sharedPoints, then split on commas.
                    cutStart = rawFile[i + 1].IndexOf("points\\\":[") + "points\\\":[".Length;
                    cutEnd = rawFile[i + 1].LastIndexOf("],\\\"sharedPoints\\\":[");

                    string[] pointsList = rawFile[i + 1].Substring(cutStart, cutEnd - cutStart).Split(',');

                    StringBuilder tempPointsSB = new StringBuilder();
                    // Integer division drops an incomplete trailing triple.
                    for (int j = 0; j < (pointsList.Length / 3); j++)
                    {
                        // Using the invariant culture both ways keeps dots as decimal separators;
                        // the format writes up to 16 decimals without trailing zeros, and a bare
                        // "0" is widened to "0.0".
                        string x = float.Parse(pointsList[(j * 3) + 0], CultureInfo.InvariantCulture).ToString("0.################", CultureInfo.InvariantCulture);
                        string y = float.Parse(pointsList[(j * 3) + 1], CultureInfo.InvariantCulture).ToString("0.################", CultureInfo.InvariantCulture);
                        string z = float.Parse(pointsList[(j * 3) + 2], CultureInfo.InvariantCulture).ToString("0.################", CultureInfo.InvariantCulture);
                        if (x == "0")
                        {
                            x = "0.0";
                        }
                        if (y == "0")
                        {
                            y = "0.0";
                        }
                        if (z == "0")
                        {
                            z = "0.0";
                        }
                        tempPointsSB.Append(Environment.NewLine + "v " + x + " " + y + " " + z);

                        Console.SetCursorPosition(0, 4);
                        // Progress shows the 0-based index of the point just written against the
                        // highest index.
                        Console.Write(string.Format("{0} / {1} Vertices Saved of {2}      ", j, (pointsList.Length/3) - 1, name));
                    }
                    objSB.Append(tempPointsSB.ToString());

                    //add faces
                    StringBuilder tempFacesSB = new StringBuilder();
                    objSB.Append(Environment.NewLine + Environment.NewLine + "# Faces" + Environment.NewLine);
                    // A faceMap "[[0,1,2],[3,4,5]]" is cut between "[[" and the last "]]", giving
                    // "0,1,2],[3,4,5"; "],[" then becomes "/", so splitting yields one entry per
                    // face.
                    cutStart = rawFile[i + 1].IndexOf("],\\\"faceMap\\\":[[") + "],\\\"faceMap\\\":[[".Length;
                    cutEnd = rawFile[i + 1].LastIndexOf("]]");
                    string[] facesList = rawFile[i + 1].Substring(cutStart, cutEnd - cutStart).Replace("],[", "/").Split('/');
                    for (int j = 0; j < facesList.Length; j++)
                    {
                        string[] arr = facesList[j].Split(',');
                        tempFacesSB.Append(Environment.NewLine + "f ");
                        // Indices are made 1-based for .obj, and the fourth index of an entry
                        // starts a new "f" line, so [0,1,2,3,4,5] becomes "f 1 2 3" and "f 4 5 6".
                        for (int k = 0; k < arr.Length; k++)
                        {
                            if (k == 3)
                            {
                                tempFacesSB.Append(Environment.NewLine + "f ");
                            }
                            tempFacesSB.Append((Convert.ToInt32(arr[k]) + 1).ToString() + " ");
                        }
                        
                        Console.SetCursorPosition(0, 5);
                        Console.Write(string.Format("{0} / {1} Faces Saved of {2}      ", j, (facesList.Length-1), name));
                    }
                    objSB.Append(tempFacesSB.ToString());

                    // The folder and file names both come from text inside the blueprint, so each
                    // is resolved and checked to stay under Exports and under this blueprint's
                    // folder before anything is written.
                    string exportDir = root + dir + fileName;
                    if (!IsWithin(root + dir, exportDir) || !IsWithin(exportDir, exportDir + "/" + name + "_" + filesSaved.ToString() + ".obj"))
                    {
                        throw new InvalidOperationException("Blueprint contains an export name that leaves the Exports folder.");
                    }

                    // The three branches differ only in which folders they create first, and each
                    // writes the same header comment and body to name_N.obj.
                    if (Directory.Exists(root + dir))
                    {
                        if (Directory.Exists(root + dir + fileName))
                        {
                            string export = root + dir + fileName + "/" + name + "_" + filesSaved.ToString() + ".obj";
                            File.WriteAllText(export, "");
                            File.AppendAllText(export, "#generated using SprocketMeshConverter " + version + Environment.NewLine);
                            File.AppendAllText(export, objSB.ToString());
                        }
                        else
                        {
                            Directory.CreateDirectory(root + dir + fileName);
                            string export = root + dir + fileName + "/" + name + "_" + filesSaved.ToString() + ".obj";
                            File.WriteAllText(export, "");
                            File.AppendAllText(export, "#generated using SprocketMeshConverter " + version + Environment.NewLine);
                            File.AppendAllText(export, objSB.ToString());
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(root + dir);
                        Directory.CreateDirectory(root + dir + fileName);
                        string export = root + dir + fileName + "/" + name + "_" + filesSaved.ToString() + ".obj";
                        File.WriteAllText(export, "");
                        File.AppendAllText(export, "#generated using SprocketMeshConverter " + version + Environment.NewLine);
                        File.AppendAllText(export, objSB.ToString());
                    }
                    filesSaved++;

                    // Skips the data line just consumed, on top of the normal advance below.
                    i++;
                    Console.SetCursorPosition(0, 6);
                    Console.Write(string.Format("Files saved: {0}", filesSaved));
                }
                i++;
            }
            Console.CursorVisible = false;
            if (filesSaved != 0)
            {
                // Path shown to the user, relative to the documents folder.
                string truncatedStart = root.Replace(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "") + dir + fileName + "/";
                string fullDir = root + dir + fileName;
                Console.WriteLine("");
                Console.WriteLine("");
                Console.WriteLine("Saved files in Documents" + truncatedStart);
                // UseShellExecute opens the folder with the system's default handler.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fullDir) { UseShellExecute = true });
            }
            else
            {
                Console.WriteLine("");
                Console.WriteLine("");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Error. No files were saved.");
                Console.ForegroundColor = ConsoleColor.White;
            }
        }
    }
}
