/*
 * Mutable 3D point; enabled starts true and is cleared once the point joins a shared-point group.
 */
namespace smc
{
    class vertex
    {
        public float x;
        public float y;
        public float z;
        public bool enabled;

        public vertex(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            enabled = true;
        }
    }
}
