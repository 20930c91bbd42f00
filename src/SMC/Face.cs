/*
 * Triangle holding three 0-based indices into OBJ.vertices and the vertex objects found there when
 * it is constructed.
 */
namespace smc
{
    struct Face
    {
        public int idA;
        public int idB;
        public int idC;
        public vertex a;
        public vertex b;
        public vertex c;

        public Face(int idA, int idB, int idC)
        {
            this.idA = idA;
            this.idB = idB;
            this.idC = idC;

            a = OBJ.vertices[idA];
            b = OBJ.vertices[idB];
            c = OBJ.vertices[idC];
        }

    }
}
