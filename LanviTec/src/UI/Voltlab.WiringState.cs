/*
 * Static fields shared by every Voltlab instance: three grab results that start at 0 and three
 * picked-node values that start at -1.
 */
using GTA;
using GTA.Native;
using GTA.Math;
using GTA.UI;

namespace LanviTec.UI
{
    public partial class Voltlab : Script
    {
        public static int GrabResult1 = 0;
        public static int GrabResult2 = 0;
        public static int GrabResult3 = 0;

        public static int PickedOnNode1 = -1;
        public static int PickedOnNode2 = -1;
        public static int PickedOnNode3 = -1;
    }
}
