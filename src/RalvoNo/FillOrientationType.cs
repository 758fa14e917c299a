/*
 * Pairs two float factors, x and y. Because the constructor is private, instances come only from
 * the presets (1, 1) and (1, -1) or from Custom.
 */
namespace RalvoNo {
    public class FillOrientationType {
        public static readonly FillOrientationType ToLeftDown = new FillOrientationType(1, 1);
        public static readonly FillOrientationType ToRightDown = new FillOrientationType(1, -1);
        public float x;       
		public float y;

        private FillOrientationType(float _x, float _y) {
            this.x = _x;
            this.y = _y;
        }

        public static FillOrientationType Custom(float _x, float _y) {
            return new FillOrientationType(_x, _y);
        }
    }
}
