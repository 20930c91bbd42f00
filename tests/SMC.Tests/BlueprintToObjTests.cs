/*
 * Feeds hand-built blueprint files to the program through SmcRun and checks the OBJ files it
 * writes under Exports, along with its console messages. Compartment builds one compartment entry,
 * and each test nests these entries either in a versioned object or in a bare array.
 */
using System.IO;
using Xunit;

namespace smc.Tests
{
    public class BlueprintToObjTests
    {
        /// <summary>
        /// Every compartment gets the same three points and one face, so only the name varies. The
        /// indent lets the entry sit at either nesting depth, and the data value is a JSON string
        /// escaped inside JSON.
        /// </summary>
        static string Compartment(string indent, string name)
        {
            return indent + "\"id\": \"Compartment\",\n" +
                indent + "\"data\": \"{\\\"name\\\":\\\"" + name + "\\\",\\\"ID\\\":0,\\\"compartment\\\":{\\\"points\\\":[1.5,0,-2,0,1,0,0,0,1],\\\"sharedPoints\\\":[[0,0],[1,1]],\\\"thicknessMap\\\":[1,1,1],\\\"faceMap\\\":[[0,2,1]],\\\"smooth\\\":0.0}}\"\n";
        }

        [Fact]
        public void VehicleBlueprintGivesObjPerCompartmentBeforeGmtAndOpensFolder()
        {
            SmcRun run = new SmcRun();
            string vehicle = Path.Combine(run.Home, "tank.blueprint");
            // Late comes after the GMT entry, and the test expects exactly two files, so Late must
            // not be written. The number after each file name is the entry's position in the list,
            // as in Hull_0 and Turret_1.
            File.WriteAllText(vehicle,
                "{\n  \"version\": {\n    \"Major\": 0,\n    \"Minor\": 2,\n    \"Patch\": 0,\n    \"name\": \"Tank\",\n    \"Build\": 1\n  },\n  \"blueprints\": [\n" +
                "    {\n" + Compartment("      ", "Hull") + "    },\n" +
                "    {\n" + Compartment("      ", "Turret") + "    },\n" +
                "    {\n      \"id\": \"GMT\",\n      \"data\": \"\"\n    },\n" +
                "    {\n" + Compartment("      ", "Late") + "    }\n  ]\n}\n");

            string output = run.Start(vehicle);

            string exports = Path.Combine(run.Sprocket, "Exports", "Tank");
            Assert.Equal(2, Directory.GetFiles(exports).Length);
            string hull = File.ReadAllText(Path.Combine(exports, "Hull_0.obj"));
            // The nine points are read as three x y z vertices, where zeros print as 0.0 and other
            // values keep their written form. The faceMap entry [0,2,1] becomes the 1-based face 1
            // 3 2.
            Assert.Contains("\nv 1.5 0.0 -2\nv 0.0 1 0.0\nv 0.0 0.0 1\n", hull);
            Assert.Contains("\nf 1 3 2 ", hull);
            Assert.True(File.Exists(Path.Combine(exports, "Turret_1.obj")));
            Assert.Contains("Saved files in Documents/My Games/Sprocket/Exports/Tank/", output);
            Assert.Contains("Opened folder: " + exports, output);
            Assert.Contains("Turret_1.obj", output);
        }

        [Fact]
        public void CompartmentEmptyAndEscapingBlueprints()
        {
            SmcRun run = new SmcRun();
            string single = Path.Combine(run.Home, "Single.blueprint");
            // A bare array has no version name, so the exports go in a folder named after the
            // whole file name, extension included.
            File.WriteAllText(single, "[\n  {\n" + Compartment("    ", "Hull") + "  },\n]\n");
            run.Start(single);
            Assert.True(File.Exists(Path.Combine(run.Sprocket, "Exports", "Single.blueprint", "Hull_0.obj")));

            string empty = Path.Combine(run.Home, "Empty.blueprint");
            File.WriteAllText(empty, "[\n]\n");
            Assert.Contains("Error. No files were saved.", run.Start(empty));

            string escape = Path.Combine(run.Home, "Escape.blueprint");
            // The ../../ name must be refused before anything is written. The search over all of
            // Home checks that no file landed outside Exports.
            File.WriteAllText(escape, "[\n  {\n" + Compartment("    ", "../../Escape") + "  },\n]\n");
            Assert.Contains("Oh no! Something happened. An error log has been created.", run.Start(escape));
            Assert.Contains("Blueprint contains an export name that leaves the Exports folder.", File.ReadAllText(SmcRun.ErrorLog));
            Assert.Empty(Directory.GetFiles(run.Home, "Escape_0.obj", SearchOption.AllDirectories));
        }
    }
}
