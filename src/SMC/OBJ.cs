/*
 * Shared static state for one conversion: faces and vertices hold the parsed mesh, and v, f and
 * sharedPoints hold the output text chunks that SaveFiles writes in order. The string fields are
 * fixed fragments of the blueprint file. prefix and suffix wrap a one-element JSON array, and the
 * other fragments are pieces of the escaped JSON string stored in its data field. Each *Start
 * fragment closes the previous inner array and opens the next.
 */
using System;
using System.Collections.Generic;

namespace smc
{
    static class OBJ
    {
        /// <summary>
        /// Output name taken from the .obj file name; it stays empty when a blueprint is chosen.
        /// </summary>
        public static string name = "";
        public static List<Face> faces = new List<Face>();
        /// <summary>
        /// Holds the parsed vertices while loading, then is rebuilt with three vertices per face.
        /// </summary>
        public static List<vertex> vertices = new List<vertex>();
        public static List<string> sharedPoints = new List<string>();
        public static List<string> v = new List<string>();
        public static List<string> f = new List<string>();

        public static string prefix =
        "[" + Environment.NewLine +
        "  {" + Environment.NewLine +
        "    \"id\": \"Compartment\"," + Environment.NewLine;
        public static string suffix =
        Environment.NewLine + "    \"metaData\": \"\"" + Environment.NewLine + "  }," + Environment.NewLine +
        "]";

        public static string fileStart =
        "    \"data\": \"{\\\"version\\\":{\\\"Major\\\":0,\\\"Minor\\\":2},\\\"name\\\":\\\"Hull\\\",\\\"ID\\\":0,\\\"parentID\\\":-1,\\\"flags\\\":3,\\\"displacement\\\":6.75,\\\"armourVolume\\\":0.2924998,\\\"pos\\\":[0.0,0.0,0.0],\\\"rot\\\":[0.0,0.0,0.0],\\\"turret\\\":null,\\\"compartment\\\":{\\\"version\\\":{\\\"Major\\\":0,\\\"Minor\\\":1},\\\"points\\\":[";
        public static string sharedPointsStart = "],\\\"sharedPoints\\\":[";
        public static string thicknessMapStart = "],\\\"thicknessMap\\\":[";
        public static string faceMapStart = "],\\\"faceMap\\\":[";
        public static string fileEnd = "],\\\"smooth\\\":0.0}}\",";
        public static string turretStart =
        "    \"data\": \"{\\\"version\\\":{\\\"Major\\\":0,\\\"Minor\\\":2},\\\"name\\\":\\\"Turret 1\\\",\\\"ID\\\":1,\\\"parentID\\\":0,\\\"flags\\\":4,\\\"displacement\\\":1.0,\\\"armourVolume\\\":0.1,\\\"pos\\\":[0.0,1.0,0.0],\\\"rot\\\":[0.0,0.0,0.0],\\\"turret\\\":{\\\"version\\\":{\\\"Major\\\":0,\\\"Minor\\\":3},\\\"traverse\\\":{\\\"torque\\\":130.0,\\\"ratio\\\":10.0,\\\"type\\\":1,\\\"resistance\\\":0.5},\\\"radius\\\":0.5,\\\"height\\\":0.025,\\\"ringArmour\\\":0,\\\"basketVolume\\\":0.75,\\\"ring\\\":\\\"9192fd19364dc7f4d9b1cd351f9ff840\\\"},\\\"compartment\\\":{\\\"points\\\":[";
    }
}
