/*
 * Exercises the phone controller and the hacking PC through frames and control presses, checking
 * the scaleform calls and sounds they print. The phone test fills the controller's contact and
 * message lists directly, opens the phone with CellphoneUp, navigates, closes it with
 * CellphoneCancel, and reopens it to see the data sent again. The scripted-call test runs a whole
 * call through one method and then hangs up through Run. The hack test lets the one-minute
 * countdown run out and then restarts the hack with FrontendAccept.
 */
using System.Linq;
using GTA;
using LanviTec.UI.iFruit;
using LanviTec.UI.iFruit.Elements;
using Xunit;

namespace LosSantosHeists.Tests.Library
{
    public class MinigameTests
    {
        [Fact]
        public void PhoneShowsContactsAndMessagesTakesInputAndCloses()
        {
            Lib.Fresh();
            var phone = new iFruitController();
            var lester = new Contact(0, true, "Lester", "CHAR_LESTER");
            var message = new Message(0, lester, "Meet me at the apartment.");
            // Contacts and messages go straight into the controller's fields, so opening the phone
            // must send both data slots.
            phone._contacts.Add(lester);
            phone._messages.Add(message);
            // Showing the message posts exactly one notification, which ends with its text.
            message.Show();
            Assert.EndsWith(": Meet me at the apartment.", Lib.Starting("notification: ").Single());

            Lib.Press(phone.Run, "CellphoneUp");
            Assert.True(phone.HasMobilePhoneOpen);
            Assert.True(Lib.Printed("scaleform CELLPHONE_IFRUIT.SET_DATA_SLOT(2, 0, true, \"Lester\", \"CHAR_LESTER\", \"CHAR_LESTER\")"));
            Assert.True(Lib.Printed("scaleform CELLPHONE_IFRUIT.SET_DATA_SLOT(6, 0, 12, 0, \"Lester\", \"Meet me at the apartment.\")"));

            Lib.Press(phone.Run, "CellphoneDown");
            Assert.True(Lib.Printed("scaleform CELLPHONE_IFRUIT.SET_INPUT_EVENT(3, -1082130432, -1082130432, -1082130432, -1082130432)"));
            Assert.True(Lib.Printed("sound: Menu_Navigate Phone_SoundSet_Default"));

            // Closing sets the scaleform handle to 0, so the next CellphoneUp sends both data
            // slots a second time.
            Lib.Press(phone.Run, "CellphoneCancel");
            Assert.False(phone.HasMobilePhoneOpen);
            Assert.Equal(0, phone._scaleform);

            Lib.Press(phone.Run, "CellphoneUp");
            Assert.Equal(2, Lib.Count("scaleform CELLPHONE_IFRUIT.SET_DATA_SLOT(2, 0, true, \"Lester\", \"CHAR_LESTER\", \"CHAR_LESTER\")"));
            Assert.Equal(2, Lib.Count("scaleform CELLPHONE_IFRUIT.SET_DATA_SLOT(6, 0, 12, 0, \"Lester\", \"Meet me at the apartment.\")"));
        }

        [Fact]
        public void ScriptedCallRingsConnectsAndHangsUp()
        {
            Lib.Fresh();
            var phone = new iFruitController();

            // RunScriptedPhoneCall returns only after it has rung and connected, with about four
            // seconds of game time gone.
            phone.RunScriptedPhoneCall(new Contact(0, true, "Lester", "CHAR_LESTER"));

            Assert.True(Lib.Printed("scaleform CELLPHONE_IFRUIT.SET_DATA_SLOT(4, 0, 2, \"Lester\", \"CHAR_LESTER\", \"INCOMING CALL\", \"CELL_217\", \"CELL_217\")"));
            Assert.True(Lib.Printed("scaleform CELLPHONE_IFRUIT.SET_DATA_SLOT(4, 0, 2, \"Lester\", \"CHAR_LESTER\", \"CONNECTED\", \"CELL_217\", \"CELL_217\")"));
            Assert.InRange(Game.GameTime, 4000, 4200);
            // Twenty more frames alone don't end the call.
            Lib.Frames(20, phone.Run);
            Assert.True(phone.HasMobilePhoneOpen); // connected until the player hangs up
            Lib.Press(phone.Run, "CellphoneCancel");
            Assert.False(phone.HasMobilePhoneOpen);
        }

        [Fact]
        public void HackFailsWhenItsMinuteRunsOutAndRestarts()
        {
            Lib.Fresh();
            // skipToHack goes straight to the program: three frames print the labels, the program
            // run, three lives and a countdown from 0:59.950.
            var pc = new HackingPC(HackingPC.DesktopBGs.DefaultDesktop, HackingPC.HackTypes.HackConnect, skipToHack: true);
            Lib.Frames(3, pc.Update);
            Assert.True(Lib.Printed("scaleform HACKING_PC.SET_LABELS(\"Local (C:)\", \"Global Network\", \"External Device (J:)\", \"HackConnect.exe\", \"BruteForce.exe\", \"Down&Out.exe\")"));
            Assert.True(Lib.Printed("scaleform HACKING_PC.RUN_PROGRAM(82)"));
            Assert.True(Lib.Printed("scaleform HACKING_PC.SET_LIVES(3)"));
            Assert.True(Lib.Printed("scaleform HACKING_PC.SET_COUNTDOWN(0, 59, 950, -1082130432, -1082130432)"));

            // This is enough frames for one minute of game time at StandIn.FrameMs milliseconds
            // each.
            Lib.Frames(60000 / StandIn.FrameMs, pc.Update);
            Assert.True(Lib.Printed("scaleform HACKING_PC.SET_ROULETTE_OUTCOME(false, \"Hack Failed\")"));
            Assert.True(Lib.Printed("sound: HACKING_FAILURE "));
            // A failed hack leaves CurrentHack at 100.
            Assert.Equal(100, pc.CurrentHack);

            // Accept after the failure restarts the hack: CurrentHack returns to 1, and the
            // countdown and program run are sent again, so each line is counted twice.
            Lib.Press(pc.Update, "FrontendAccept");
            Lib.Frames(2, pc.Update);
            Assert.Equal(1, pc.CurrentHack);
            Assert.Equal(2, Lib.Count("scaleform HACKING_PC.SET_COUNTDOWN(0, 59, 950, -1082130432, -1082130432)"));
            Assert.Equal(2, Lib.Count("scaleform HACKING_PC.RUN_PROGRAM(82)"));
            Assert.False(pc.HackComplete);
        }
    }
}
