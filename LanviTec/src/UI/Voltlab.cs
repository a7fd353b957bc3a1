/*
 * Holds the state of a voltage-matching panel that runs as a game script: target and remaining
 * values, a running total, bar colors, node selection and timers. TakeVoltage and AddVoltage shift
 * the static x. WorkOutTotal then adds y to x and caches the total as a string of at least three
 * digits. ColorController compares that total with the goal that RNG selects and sets the result
 * color. The constructor hooks OnTick to the script's Tick event, and because x, y, the total and
 * the node fields are static, every instance shares them.
 */
using GTA;
using GTA.UI;
using GTA.Native;
using GTA.Math;

namespace LanviTec.UI
{
    public partial class Voltlab : GTA.Script
    {
        public bool Active = false;
        public bool Done = false;
        public bool Fail = false;

        public int Intro;
        public int Outro;
        public int Failed;

        public int VoltlabSwitch = 0;

	    public int Target1;
	    public int Target2;
	    public int Target3;

        public int Left1;
        public static int Left2;
        public static int Left3;

	    public static int FakeResult1;
	    public static int FakeResult2;
        public static int FakeResult3;	
	
        /// <summary>
        /// All six bars start at 255 and share the same starting color triple 82, 179, 125.
        /// </summary>
        private int Bar1 = 255;
        private int Bar2 = 255;
        private int Bar3 = 255;
        private int Bar4 = 255;
        private int Bar5 = 255;
        private int Bar6 = 255;

	    private int Bar1Color1 = 82;
        private int Bar1Color2 = 179;
        private int Bar1Color3 = 125;

        private int Bar2Color1 = 82;
        private int Bar2Color2 = 179;
        private int Bar2Color3 = 125;

        private int Bar3Color1 = 82;
        private int Bar3Color2 = 179;
        private int Bar3Color3 = 125;

        private int Bar4Color1 = 82;
        private int Bar4Color2 = 179;
        private int Bar4Color3 = 125;

        private int Bar5Color1 = 82;
        private int Bar5Color2 = 179;
        private int Bar5Color3 = 125;

        private int Bar6Color1 = 82;
        private int Bar6Color2 = 179;
        private int Bar6Color3 = 125;
	
	    /// <summary>
	    /// ColorController sets these four components, and the fourth is always 255.
	    /// </summary>
	    public int ResultColor1;
        public int ResultColor2;
        public int ResultColor3;
        public int ResultColor4;

        /// <summary>
        /// x is the only value TakeVoltage and AddVoltage move, and WorkOutTotal turns x plus y
        /// into TotalNumber.
        /// </summary>
        public static int x = 0;
        public static int y = 0;
        public static int TotalNumber;
	    public static string TotalNumberString;

	    public static int CurrentNode;
        public static int SelectedNode = 0;
        public static int Node1Controls = 0;
        public static int Node2Controls = 0;
        public static int Node3Controls = 0;
        public static int FakeNode1Controls = 0;
        public int Controls;

	    public int RNG;
        public int workout;

        public Voltlab()
        {
            // OnTick runs on every script tick from the moment the script is constructed.
            Tick += OnTick;
        }

        public void SetVoltage(int value1, int value2, int value3)
        {
            Target1 = value1;
            Target2 = value2;
            Target3 = value3;
        }
        public void SetLeft(int value1, int value2, int value3)
        {
            Left1 = value1;
            // Left2 and Left3 are static, so these two writes are shared by every instance, while
            // Left1 stays per instance.
            Left2 = value2;
            Left3 = value3;
        }

        public static void TakeVoltage(int value)
        {
            // This changes only x, so TotalNumber and its string stay stale until WorkOutTotal
            // runs again.
            x -= value;
        }

        public static void AddVoltage(int value)
        {
            x += value;
        }
	
	    public static void WorkOutTotal()
	    {
		    // For example, x = 12 and y = 7 give 19 and the string 019, while totals of three or
		    // more digits are left unpadded.
		    TotalNumber = x + y;
		    TotalNumberString = TotalNumber.ToString().PadLeft(3, '0');
	    }

        public void ColorController()
	    {
            // RNG selects the goal: 1 means 31, 2 means 96 and 3 means 19. A total below the goal
            // gives 255, 255, 255, a total above it gives 231, 99, 99, and an equal total gives
            // 88, 204, 102. Any other RNG value leaves the previous colors in place.
            if (RNG == 1)
            {
                if (TotalNumber < 31)
                {
                    ResultColor1 = 255;
                    ResultColor2 = 255;
                    ResultColor3 = 255;
                    ResultColor4 = 255;
                }
                if (TotalNumber > 31)
                {
                    ResultColor1 = 231;
                    ResultColor2 = 99;
                    ResultColor3 = 99;
                    ResultColor4 = 255;
                }
                if (TotalNumber == 31)
                {
                    ResultColor1 = 88;
                    ResultColor2 = 204;
                    ResultColor3 = 102;
                    ResultColor4 = 255;
                }
            }
            if (RNG == 2)
            {
                if (TotalNumber < 96)
                {
                    ResultColor1 = 255;
                    ResultColor2 = 255;
                    ResultColor3 = 255;
                    ResultColor4 = 255;
                }
                if (TotalNumber > 96)
                {
                    ResultColor1 = 231;
                    ResultColor2 = 99;
                    ResultColor3 = 99;
                    ResultColor4 = 255;
                }
                if (TotalNumber == 96)
                {
                    ResultColor1 = 88;
                    ResultColor2 = 204;
                    ResultColor3 = 102;
                    ResultColor4 = 255;
                }
            }
            if (RNG == 3)
            {
                if (TotalNumber < 19)
                {
                    ResultColor1 = 255;
                    ResultColor2 = 255;
                    ResultColor3 = 255;
                    ResultColor4 = 255;
                }
                if (TotalNumber > 19)
                {
                    ResultColor1 = 231;
                    ResultColor2 = 99;
                    ResultColor3 = 99;
                    ResultColor4 = 255;
                }
                if (TotalNumber == 19)
                {
                    ResultColor1 = 88;
                    ResultColor2 = 204;
                    ResultColor3 = 102;
                    ResultColor4 = 255;
                }
            }
        }

        public int Timer = 0;
        public int AbortTimer = 0;
        public int AbortCheck = 0;

        public void SetTimer(int time)
        {
            // Timer holds an absolute deadline in Game.GameTime milliseconds. For example, a time
            // of 3000 at game time 10000 stores 13000, which is reached once GameTime passes that
            // value.
            Timer = Game.GameTime + time;
        }

        public int FlashTimer = 0;
        public int FlashNum = 0;
        public int FlashNodes = 255;
        public int checkFlash = 0;
        public int currentValue = 0;
    }
}
