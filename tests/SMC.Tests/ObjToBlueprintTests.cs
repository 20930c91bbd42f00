/*
 * Runs the program on OBJ input, answering its prompts for file, name and faction through SmcRun.
 * The tests check the compartment blueprint saved in a faction folder and the printed summary. The
 * theory appends one bad line to the shared model to reach each failure message and the error log.
 */
using System.IO;
using Xunit;

namespace smc.Tests
{
    public class ObjToBlueprintTests
    {
        /// <summary>
        /// The model has four vertices and two triangles. The vt and vn lines and the texture and
        /// normal parts of each face index are expected to have no effect.
        /// </summary>
        const string Model =
            "# two triangles\n" +
            "v 1 2 3\nv 4 5 6\nv 7 8 9\nv 1.5 -2 0.25\nvt 0 0\nvn 0 0 1\n" +
            "f 1/1/1 2/1/1 3/1/1\nf 1//1 3//1 4//1\n";

        [Fact]
        public void AsksAgainThenConvertsObjIntoDefaultFaction()
        {
            SmcRun run = new SmcRun();
            string obj = Path.Combine(run.Home, "model.obj");
            File.WriteAllText(obj, Model);
            File.WriteAllText(Path.Combine(run.Home, "notes.txt"), "");

            // A missing file and a non-OBJ file are both refused, hence three File location
            // prompts. The third path is quoted and uses backslashes yet is still accepted. The
            // two empty answers keep the file's name and the Default faction.
            string output = run.Start(Path.Combine(run.Home, "missing.obj"), Path.Combine(run.Home, "notes.txt"), "\"" + obj.Replace('/', '\\') + "\"", "", "");

            Assert.Contains("Sprocket Mesh Converter - v0.2.6. By Alvenia.", output);
            Assert.Equal(3, SmcRun.Count(output, "File location: "));
            string blueprint = File.ReadAllText(Path.Combine(run.Sprocket, "Factions", "Default", "Blueprints", "Compartments", "model.blueprint"));
            // Each face is stored as its own three points, with x negated and the second and third
            // corners swapped. So f 1 2 3 gives v1, v3, v2, written as -1,2,3 then -7,8,9 then
            // -4,5,6. sharedPoints groups the slots holding the same vertex in first-seen order:
            // v1 sits in slots 0 and 3, and v3 in slots 1 and 5.
            Assert.Contains("""\"points\":[-1,2,3,-7,8,9,-4,5,6,-1,2,3,-1.5,-2,0.25,-7,8,9],\"sharedPoints\":[[0,3],[1,5],[2,2],[4,4]],""", blueprint);
            Assert.Contains("""\"faceMap\":[[0,1,2],[3,4,5]],""", blueprint);
            Assert.Contains("Name: model", output);
            Assert.Contains("Saved in faction: Default", output);
            Assert.Contains("Total points: 6", output);
            Assert.Contains("Total faces: 2", output);
            Assert.Contains("Total sharedPoints: 4", output);
            Assert.Contains("Failed faces: 0", output);
        }

        [Fact]
        public void AsksAgainForUnknownFactionAndMakesCompartmentsOfNamedOne()
        {
            SmcRun run = new SmcRun();
            string obj = Path.Combine(run.Home, "model.obj");
            File.WriteAllText(obj, Model);
            Directory.CreateDirectory(Path.Combine(run.Sprocket, "Factions", "Rebels", "Blueprints"));

            string output = run.Start(obj, "Nobody", "Rebels", "Turret");

            Assert.Equal(2, SmcRun.Count(output, "Faction: "));
            Assert.True(File.Exists(Path.Combine(run.Sprocket, "Factions", "Rebels", "Blueprints", "Compartments", "Turret.blueprint")));
            // Choosing Rebels must leave the Default faction without a Compartments folder.
            Assert.False(Directory.Exists(Path.Combine(run.Sprocket, "Factions", "Default", "Blueprints", "Compartments")));
            Assert.Contains("Name: Turret", output);
            Assert.Contains("Saved in faction: Rebels", output);
        }

        [Theory]
        [InlineData("f 1/1/1 2/1/1 3/1/1 4/1/1", "Your model isn't made out of triangles >:(", "non triangle polygons")]
        [InlineData("f 1/1/1 2/1/1", "Your model has loose points >:(", "loose points and/or edges")]
        [InlineData("v 1 two 3", "Oh no! Something happened. An error log has been created.", "System.FormatException")]
        public void BadModelShowsItsMessageAndWritesErrorLog(string line, string message, string logged)
        {
            SmcRun run = new SmcRun();
            string obj = Path.Combine(run.Home, "bad.obj");
            File.WriteAllText(obj, Model + line + "\n");

            string output = run.Start(obj);

            Assert.Contains(message, output);
            string log = File.ReadAllText(SmcRun.ErrorLog);
            Assert.Contains(logged, log);
            // All three cases log a face count of 2, the two faces of Model.
            Assert.Contains("face[] faces.count: 2", log);
        }
    }
}
