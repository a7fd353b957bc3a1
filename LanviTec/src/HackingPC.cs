/*
 * Runs a full-screen hacking-PC scaleform movie: it loads the movie, lays out a desktop, forwards
 * cursor and button input, and plays two timed minigames whose wins decide when the hack is
 * complete. Update loads and sets up the movie while no handle exists. On later calls it goes
 * through HackControl to ScaleUpdate, which relies on per-frame just-pressed checks and timers.
 * ScaleUpdate reads the movie's selection code, then advances a state machine in CurrentHack: -1
 * idle, 1 minigame running, 100 lost, 101 won, 102 downloading, 103 download finished. The
 * BruteForce and HackConnect flags record wins, HackComplete is the public result, and Dispose
 * frees the sound and movie.
 */
using System;
using GTA;
using GTA.Math;
using GTA.UI;
using GTA.Native;
using System.Linq;
using LanviTec.GameWorld;
using LanviTec.Scaleforms;
using LanviTec.Core;
using LanviTec.Audios;

/// <summary>
/// Each instance owns one movie handle and at most one looping sound id at a time. Every wrapper
/// call below targets Handle, so all of them depend on Update having loaded the movie first.
/// </summary>
public class HackingPC : IScaleform
{
    /// <summary>
    /// The background pc enum.
    /// </summary>
    public enum DesktopBGs
    {
        /// <summary>
        /// Members are passed to SET_BACKGROUND as their int value by SetupScaleform, so
        /// declaration order is the background id: FIB is 0 and EmptyDesktop is 7. Inserting or
        /// reordering members changes which background appears.
        /// </summary>
        FIB,
        PacificStandard,
        HumaneLabs,
        LSPD,
        DefaultDesktop,
        MerryWeather,
        DefaultDesktop2,
        EmptyDesktop,
    }

    /// <summary>
    /// The program enum.
    /// </summary>
    public enum DesktopIcons
    {
        /// <summary>
        /// Values are explicit because SetupScaleform passes the cast int to ADD_PROGRAM. 82, 83
        /// and 93 are also the selection codes ScaleUpdate handles for the two minigame programs
        /// and the download, and 82 and 83 are the ids passed to RUN_PROGRAM.
        /// </summary>
        MyComputer = 4,
        PowerButton = 6,
        RedLock = 82,
        BruteForce = 83,
        RedChain = 93,
    }

    /// <summary>
    /// The enum for what types to spawn while hacking.
    /// </summary>
    public enum HackTypes
    {
        /// <summary>
        /// Chooses which minigames the desktop allows. HackConnect or BruteForce alone needs one
        /// win, while Both needs a win in each before HackComplete is set or the download is
        /// offered.
        /// </summary>
        BruteForce,
        HackConnect,
        Both,
        Columnhack,
    }

    /// <summary>
    /// Zero means no movie is loaded. Update reloads the movie whenever it sees zero, and
    /// DeleteScaleform resets it to zero.
    /// </summary>
    public int Handle { get; set; } = 0;
    /// <summary>
    /// Passed to the hashed native in RequestScaleform that returns the handle; all later method
    /// calls assume this movie's method names.
    /// </summary>
    public string ScaleformName = "HACKING_PC";

    // Config (First Run)
    public string[] Passwords;
    /// <summary>
    /// Only read when SetupScaleform runs, so a change shows only after the movie is next loaded.
    /// </summary>
    public DesktopBGs PCBackround = DesktopBGs.DefaultDesktop;
    public HackTypes Hacktype = HackTypes.Both;
    /// <summary>
    /// When true, winning the required minigames opens the download viewer instead of setting
    /// HackComplete directly, and some Access Denied popups point at Label6 instead of the other
    /// tool.
    /// </summary>
    public bool DownloadData = false;
    /// <summary>
    /// When true, the Skip_Hack block in ScaleUpdate launches the next unwon minigame itself
    /// whenever the state is idle. A lost hack then restarts the same program instead of returning
    /// to the desktop.
    /// </summary>
    public bool SkipToHack = false;
    /// <summary>
    /// HackTimer is replaced with a new 60000 ms VariableTimer each time a minigame starts, and
    /// LoadTimer is created from DownloadTime when the download is picked. Both stay null until
    /// then; ScaleUpdate only updates them in states 1 and 102, which are entered after they are
    /// assigned.
    /// </summary>
    public VariableTimer HackTimer;
    public VariableTimer LoadTimer;
    /// <summary>
    /// Duration in milliseconds of the download countdown started by selection 93.
    /// </summary>
    public int DownloadTime = 11000; // 11 Seconds
    /// <summary>
    /// Divisor for the progress percentage in state 102; it should equal DownloadTime in whole
    /// seconds. With 11000 ms and 11, 11 seconds remaining shows 0 percent and 0 remaining shows
    /// 100.
    /// </summary>
    public int DownloadTimeInterval = 11;

    // Custom data
    public int DesktopProgramPos = Maths.GetRandomIntInRange(1, 25);
    /// <summary>
    /// This icon, this label and DesktopProgramPos (picked at construction by
    /// Maths.GetRandomIntInRange(1, 25)) are sent once through ADD_PROGRAM in SetupScaleform.
    /// </summary>
    public DesktopIcons DesktopProgramIcon = DesktopIcons.MyComputer;
    public string DesktopProgramLabel = "My Computer";

    /// <summary>
    /// Label1 to Label6 are sent in this order through SET_LABELS in SetupScaleform, so their
    /// position decides which slot each fills.
    /// </summary>
    public string Label1 = "Local (C:)";
    public string Label2 = "Global Network";
    public string Label3 = "External Device (J:)";

    /// <summary>
    /// Label4 to Label6 are also reused in the Access Denied popups with ".exe" removed:
    /// "BruteForce.exe" becomes "Try BruteForce". Renaming them changes those hints too.
    /// </summary>
    public string Label4 = "HackConnect.exe";
    public string Label5 = "BruteForce.exe";
    public string Label6 = "Down&Out.exe";

    // Downloading
    public string DownloadLabel = "Downloading";

    // Result
    public bool HackComplete = false;

    // Scaleform
    public int GetCurrentSelect = 0;
    /// <summary>
    /// Last integer read from the movie's return value, with -1 meaning nothing to handle. The
    /// result switch in state 1 reads it every frame, so every handled result code resets it to -1;
    /// otherwise the same result, such as a lost life, would be applied again on each following
    /// frame.
    /// </summary>
    public int CurrentSelect = -1;

    // Extra
    public int CurrentHack = -1;
    /// <summary>
    /// Both are absolute Game.GameTime deadlines. They are set at construction to the current time,
    /// so neither blocks the first frames.
    /// </summary>
    public int ErrorTimer = Game.GameTime;
    public int MoveTimer = Game.GameTime;
    /// <summary>
    /// While true, ScaleUpdate forwards no cursor, select or back input. It is set together with an
    /// error popup and cleared by the Extras block once ErrorTimer has passed.
    /// </summary>
    public bool TryError = false;

    // Tools
    public bool BruteForce = false;
    /// <summary>
    /// BruteForce and HackConnect record a won minigame. They are set in state 101 from CurrentMG
    /// and no method in this class clears them, so a won program is refused on later clicks.
    /// </summary>
    public bool HackConnect = false;

    /// <summary>
    /// Holds 82 or 83 for the minigame program in progress, or -1. State 100 reruns it with
    /// SkipToHack, and state 101 uses it to choose which completion flag to set.
    /// </summary>
    public int CurrentMG = -1;

    // Hack Connect
    public int IPSID = -1;

    // Brute Force
    public int HackLives = 0;

    /// <summary>
    /// Only copies the arguments; the movie is not loaded until the first Update call. passwords
    /// defaults to null, so a caller that allows the brute-force minigame has to pass a non-empty
    /// array.
    /// </summary>
    public HackingPC(DesktopBGs pcBackround = DesktopBGs.DefaultDesktop, HackTypes hackType = HackTypes.Both, bool skipToHack = false, bool downloadData = false, string[] passwords = null)
    {
        PCBackround = pcBackround;
        Hacktype = hackType;
        SkipToHack = skipToHack;
        DownloadData = downloadData;
        Passwords = passwords;
    }

    /// <summary>
    /// For the intiation and checking of scaleform on a constant basis. Usually for initial hacks.
    /// </summary>
    public void Update()
    {
        // The first call, or any call after DeleteScaleform, spends the frame loading and
        // configuring the movie instead of handling input. DeleteScaleform runs first so the
        // release native is called before a new handle is requested.
        if (Handle == 0)
        {
            DeleteScaleform();
            // Blocks with Script.Wait(0) until the movie has loaded, so this call can span several
            // frames.
            RequestScaleform();
            SetupScaleform();
        }
        else
        {
            // Once a handle exists, every call handles drawing, input and the hack state.
            HackControl();
        }
    }

    /// <summary>
    /// For constant update for the Hack pc scaleform. This includes control and drawing.
    /// </summary>
    public void HackControl()
    {
        ScaleUpdate();
    }

    /// <summary>
    /// This will delete the scaleform.
    /// </summary>
    public unsafe void DeleteScaleform()
    {
        // The native takes a pointer and C# cannot take the address of a property, so the handle
        // is copied into a local and that local's address is passed. Handle is then zeroed so
        // Update will load the movie again.
        int handle = Handle; // NEED THIS!
        Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, (void*)&handle);
        Handle = 0;
    }

    /// <summary>
    /// This will load the scaleform.
    /// </summary>
    public void RequestScaleform()
    {
        // The hashed native returns the movie handle for ScaleformName. The loop yields one frame
        // per pass until HasScaleformMovieLoaded reports true.
        Handle = Function.Call<int>((Hash)0xBD06C611BB9048C2, ScaleformName);
        while (!Scaleforms.HasScaleformMovieLoaded(Handle))
        {
            Script.Wait(0);
        }
    }

    /// <summary>
    /// For setting up background and program icon.
    /// </summary>
    public void SetupScaleform()
    {
        // Does nothing unless a loaded handle exists. Otherwise it sends the background, the
        // single desktop icon and the six labels once per load.
        if (Handle != 0 && Scaleforms.HasScaleformMovieLoaded(Handle))
        {
            SetBackround((int)PCBackround);
            AddProgram(DesktopProgramPos, (int)DesktopProgramIcon, DesktopProgramLabel);
            SetLabels(Label1, Label2, Label3, Label4, Label5, Label6);
        }
    }

    /// <summary>
    /// This will draw the scaleform.
    /// </summary>
    public void DrawFull()
    {
        // Draws only when the movie reports loaded. ScaleUpdate calls this on frames where the
        // pause menu is closed.
        if (Scaleforms.HasScaleformMovieLoaded(Handle)) //<- Redudant to HasScaleformMovieLoaded bool yet always forgotten.
        {
            if (Handle != 0)
            {
                Scaleforms.DrawScaleformMovieFullscreen(Handle); // Might not be needed. Exsists in the SHVDN and some scaleform drawing functions.
            }
        }
    }

    /// <summary>
    /// Only use non persistent. This will draw the scaleform but only for a certain time and it does not have control
    /// </summary>
    public void DrawTimedFull(int time)
    {
        // Blocks the script for time milliseconds, drawing on each frame and reading no input.
        // With GameTime 5000 and time 2000, it loops until GameTime reaches 7000.
        int gameTime = Game.GameTime + time;
        while (Game.GameTime < gameTime)
        {
            if (Scaleforms.HasScaleformMovieLoaded(Handle)) //<- Redudant to HasScaleformMovieLoaded bool yet always forgotten.
            {
                if (Handle != 0)
                {
                    Scaleforms.DrawScaleformMovieFullscreen(Handle); // Might not be needed. Exsists in the SHVDN and some scaleform drawing functions.
                }
            }
            Script.Wait(0);
        }
    }

    /// <summary>
    /// This is the main thread for input. JavaScript is located in Visual Scaleform editor in game files.
    /// </summary>
    public void ScaleUpdate()
    {
#region Scaleform_Management

        // A disabled control stays disabled for one frame only, so these calls are repeated on
        // every ScaleUpdate call.
        Pads.DisableControlAction(2, 27, true); // disable mouse buttons from being used elsewhere
		Pads.DisableControlAction(2, 19, true);

		Pads.AllowAlternativeScriptControlsLayout(0); // KB&M are used only
		Pads.AllowAlternativeScriptControlsLayout(2);
		// Draw-behind-pause and draw order are set before DrawFull. The movie is drawn, and the
		// HUD hidden, only when the pause menu is closed and the hashed native returns zero.
		Graphics.SetScriptGfxDrawBehindPauseMenu(true);

        if (!HudHandler.IsPauseMenuActive())
        {
            HudHandler.HideHudAndRadarThisFrame();
            Graphics.SetScriptGfxDrawOrder(1);
            if (Function.Call<int>((Hash)0x272ACD84970869C5) == 0 && !HudHandler.IsPauseMenuActive())
            {
                DrawFull();
            }		
        }
#endregion

        // The whole input and selection block is skipped while an error popup is shown and during
        // the download states 102 and 103.
        if (!TryError)
        {
            if (CurrentHack != 102 && CurrentHack != 103)
            {
                // Mouse input sets an absolute cursor position from unbound normals, while
                // controller input moves the cursor relative to where it is.
                if (Pads.IsUsingCursor(2))
                {
                    //== normalized cursor coordinates relative to the game window (0.0 - 1.0)
                    float cursorNormalX = Pads.GetControlUnboundNormal(2, 239);
                    float cursorNormalY = Pads.GetControlUnboundNormal(2, 240);

                    SetCursor(cursorNormalX, cursorNormalY);
                }
                else
                {
                    // Each stick normal is scaled by 127 and floored, then multiplied by 8 and by
                    // Maths.Timestep(). A normal of 0.5 gives Floor(63.5) = 63, and with a
                    // timestep of 0.02 the step is 63 * 8 * 0.02 = 10.08.
                    int rightStickX = Maths.Floor(Pads.GetControlNormal(2, 218) * 127);
                    int rightStickY = Maths.Floor(Pads.GetControlNormal(2, 219) * 127);

                    float cursorStepX = Maths.ToFloat(rightStickX) * 8 * Maths.Timestep();
                    float cursorStepY = Maths.ToFloat(rightStickY) * 8 * Maths.Timestep();
                    
                    MoveCursor(cursorStepX, cursorStepY);
                }

                // GetCurrentSelect holds the id returned by EndScaleformMovieMethodReturnValue.
                // New select or back events are sent only while that id does not report a ready
                // value, and the movie's answer is read once it does.
                if (!Scaleforms.IsScaleformMovieMethodReturnValueReady(GetCurrentSelect))
                {
                    if (Pads.IsUsingCursor(2))
                    {
                        // The cursor and stick branches send the same SET_INPUT_EVENT_SELECT call
                        // for either of controls 201 or 237.
                        if (Pads.IsControlJustPressed(2, 201) || Pads.IsControlJustPressed(2, 237))
                        {
                            Scaleforms.BeginScaleformMovieMethod(Handle, "SET_INPUT_EVENT_SELECT");
                            GetCurrentSelect = Scaleforms.EndScaleformMovieMethodReturnValue();
                        }
                    }
                    else
                    if (Pads.IsControlJustPressed(2, 201) || Pads.IsControlJustPressed(2, 237))
                    {
                        Scaleforms.BeginScaleformMovieMethod(Handle, "SET_INPUT_EVENT_SELECT");
                        GetCurrentSelect = Scaleforms.EndScaleformMovieMethodReturnValue();
                    }

                    // Back uses the same return-value id, so its result reaches the selection
                    // switch below just like a click.
                    if (Pads.IsControlJustPressed(2, 202))
                    {
                        Scaleforms.BeginScaleformMovieMethod(Handle, "SET_INPUT_EVENT_BACK");
                        GetCurrentSelect = Scaleforms.EndScaleformMovieMethodReturnValue();
                    }
                }

                if (Scaleforms.IsScaleformMovieMethodReturnValueReady(GetCurrentSelect))
                {
                    // The int result chooses the action: 82 and 83 start or refuse a minigame, 80
                    // shows a denial, and 93 starts the download. Codes such as 84 to 92 fall
                    // through here and are handled by the result switch in state 1.
                    CurrentSelect = Scaleforms.GetScaleformMovieMethodReturnValueInt(GetCurrentSelect);

                    switch (CurrentSelect)
                    {
                        //Mouse Clicking
                            case 0://<- Back Button
                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK");
                            break;

                            case 4://My Computer
                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK");
                            break;

                        //80-97 is Allocated to Desktop Apps.

                        case 80://Unlock Try Error
                            // Every denial shows the popup, sets TryError and sets ErrorTimer 3000
                            // ms ahead, which pauses input until the Extras block closes the
                            // popup. At GameTime 10000 the popup closes on the first frame after
                            // 13000.
                            OpenErrorPopup(true, "Access Denied");
                            TryError = true;
                            ErrorTimer = Game.GameTime + 3000;
                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                        break;

                        case 81://Locked
                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK");
                        break;

                        case 82://<- Hack Connect
                            // Hack Connect starts only if it has not been won yet and Hacktype is
                            // HackConnect or Both. A BruteForce-only setup gets a popup naming
                            // Label5, or Label6 once brute force has been won with DownloadData
                            // set.
                            if (!HackConnect)
                            {
                                switch (Hacktype)
                                {
                                    case HackTypes.HackConnect:
                                    case HackTypes.Both:

                                        Audios.PlaySoundFrontend(-1, "HACKING_CLICK");

                                        // Starting a minigame sets state 1, records the program in
                                        // CurrentMG, starts a fresh 60000 ms timer and a countdown
                                        // sound kept in IPSID so it can be stopped later. It then
                                        // pushes three lives to the movie after RUN_PROGRAM 82.
                                        CurrentHack = 1;
                                        CurrentMG = 82;
                                        HackTimer = new VariableTimer(60000); //1 Mintute
                                        HackTimer.Start();

                                        IPSID = Audios.GetSoundID();
                                        Audios.PlaySoundFrontend(IPSID, "HACKING_COUNTDOWN_IP_FIND");

                                        HackLives = 3;

                                        RunProgram(82);

                                        Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);
                                        // SET_SPEED is sent through the hashed native with the
                                        // fixed arguments shown; Skip_Hack repeats the same call
                                        // when it starts this program.
                                        Function.Call((Hash)0xD0837058AE2E4BEE, Handle, "SET_SPEED", 10f, -1082130432, -1082130432, -1082130432, -1082130432);
                                    break;

                                    case HackTypes.BruteForce:
                                        if (DownloadData)
                                        {
                                            if (BruteForce)
                                            {
                                                OpenErrorPopup(true, "Access Denied\nTry " + (Label6.Replace(".exe", "")));
                                                TryError = true;
                                                ErrorTimer = Game.GameTime + 3000;
                                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                            }
                                            else
                                            {
                                                OpenErrorPopup(true, "Access Denied\nTry " + (Label5.Replace(".exe", "")));
                                                TryError = true;
                                                ErrorTimer = Game.GameTime + 3000;
                                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                            }
                                        }
                                        else
                                        {
                                            OpenErrorPopup(true, "Access Denied\nTry " + (Label5.Replace(".exe", "")));
                                            TryError = true;
                                            ErrorTimer = Game.GameTime + 3000;
                                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                        }
                                    break;
                                }

                            }
                            else
                            {
                                // Once Hack Connect is won, clicking it only shows a hint. For
                                // Both the hint is Label6 when DownloadData is set and brute force
                                // is won, otherwise Label5. For HackConnect alone it is Label6,
                                // and only with DownloadData. For BruteForce alone it is Label5,
                                // and only without DownloadData. Other combinations do nothing.
                                switch (Hacktype)
                                {
                                    case HackTypes.Both:
                                        if (DownloadData)
                                        {
                                            if (BruteForce)
                                            {
                                                OpenErrorPopup(true, "Access Denied\nTry " + (Label6.Replace(".exe", "")));
                                                TryError = true;
                                                ErrorTimer = Game.GameTime + 3000;
                                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                            }
                                            else
                                            {
                                                OpenErrorPopup(true, "Access Denied\nTry " + (Label5.Replace(".exe", "")));
                                                TryError = true;
                                                ErrorTimer = Game.GameTime + 3000;
                                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                            }
                                        }
                                        else
                                        {
                                            OpenErrorPopup(true, "Access Denied\nTry " + (Label5.Replace(".exe", "")));
                                            TryError = true;
                                            ErrorTimer = Game.GameTime + 3000;
                                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                        }
                                    break;

                                    case HackTypes.HackConnect:
                                        if (DownloadData)
                                        {
                                            OpenErrorPopup(true, "Access Denied\nTry " + (Label6.Replace(".exe", "")));
                                            TryError = true;
                                            ErrorTimer = Game.GameTime + 3000;
                                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                        }
                                    break;

                                    case HackTypes.BruteForce:
                                        if (!DownloadData)
                                        {
                                            OpenErrorPopup(true, "Access Denied\nTry " + (Label5.Replace(".exe", "")));
                                            TryError = true;
                                            ErrorTimer = Game.GameTime + 3000;
                                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                        }
                                    break;
                                }
                            }
                        break;

                        case 83://<- Brute Force
                            // Brute force starts only if it has not been won yet and Hacktype is
                            // BruteForce or Both. A HackConnect-only setup gets a popup naming
                            // Label4, or Label6 once Hack Connect has been won with DownloadData
                            // set.
                            if (!BruteForce)
                            {
                                switch (Hacktype)
                                {
                                    case HackTypes.BruteForce:
                                    case HackTypes.Both:

                                        Audios.PlaySoundFrontend(-1, "HACKING_CLICK");

                                        CurrentHack = 1;
                                        CurrentMG = 83;
                                        HackTimer = new VariableTimer(60000); //1 Mintute
                                        HackTimer.Start();

                                        IPSID = Audios.GetSoundID();
                                        Audios.PlaySoundFrontend(IPSID, "HACKING_COUNTDOWN_IP_FIND");

                                        HackLives = 3;

                                        RunProgram(83);

                                        // Passwords must be non-null with at least one entry here,
                                        // because a random index within Passwords.Length picks the
                                        // roulette word.
                                        Scaleforms.CallFunction(Handle, "SET_ROULETTE_WORD", Passwords[Maths.GetRandomIntInRange(0, Passwords.Length)]);
                                        Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);

                                        // Each of the eight columns 0 to 7 gets its own speed from
                                        // GET_RANDOM_FLOAT_IN_RANGE between 70 and 80, so the
                                        // columns differ on every run; the remaining arguments are
                                        // fixed.
                                        Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 0.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 1.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 2.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 3.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 4.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 5.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 6.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                                        Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 7.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);

                                    break;

                                    case HackTypes.HackConnect:
                                    if (DownloadData)
                                        {
                                            if (HackConnect)
                                            {
                                                OpenErrorPopup(true, "Access Denied\nTry " + (Label6.Replace(".exe", "")));
                                                TryError = true;
                                                ErrorTimer = Game.GameTime + 3000;
                                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                            }
                                            else
                                            {
                                                OpenErrorPopup(true, "Access Denied\nTry " + (Label4.Replace(".exe", "")));
                                                TryError = true;
                                                ErrorTimer = Game.GameTime + 3000;
                                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                            }
                                        }
                                        else
                                        {
                                            OpenErrorPopup(true, "Access Denied\nTry " + (Label4.Replace(".exe", "")));
                                            TryError = true;
                                            ErrorTimer = Game.GameTime + 3000;
                                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                        }
                                    break;
                                }
                            }
                            else
                            {
                                // Once brute force is won, the hint mirrors the Hack Connect case.
                                // For Both it is Label6 when DownloadData is set and Hack Connect
                                // is won, otherwise Label4. For HackConnect alone it is Label4
                                // without DownloadData. For BruteForce alone with DownloadData,
                                // the popup text is written out directly instead of being built
                                // from Label6.
                                switch (Hacktype)
                                {
                                    case HackTypes.Both:
                                     if (DownloadData)
                                        {
                                            if (HackConnect)
                                            {
                                                OpenErrorPopup(true, "Access Denied\nTry " + (Label6.Replace(".exe", "")));
                                                TryError = true;
                                                ErrorTimer = Game.GameTime + 3000;
                                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                            }
                                            else
                                            {
                                                OpenErrorPopup(true, "Access Denied\nTry " + (Label4.Replace(".exe", "")));
                                                TryError = true;
                                                ErrorTimer = Game.GameTime + 3000;
                                                Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                            }
                                        }
                                        else
                                        {
                                            OpenErrorPopup(true, "Access Denied\nTry " + (Label4.Replace(".exe", "")));
                                            TryError = true;
                                            ErrorTimer = Game.GameTime + 3000;
                                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                        }
                                    break;

                                    case HackTypes.HackConnect:
                                        if (!DownloadData)
                                        {
                                            OpenErrorPopup(true, "Access Denied\nTry " + (Label4.Replace(".exe", "")));
                                            TryError = true;
                                            ErrorTimer = Game.GameTime + 3000;
                                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                        }
                                    break;

                                    case HackTypes.BruteForce:
                                        if (DownloadData)
                                        {
                                            OpenErrorPopup(true, "Access Denied\nTry Down&Out");
                                            TryError = true;
                                            ErrorTimer = Game.GameTime + 3000;
                                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                                        }
                                    break;
                                }
                            }
                        break;

                        // Picking the download hides the cursor, opens the loading bar at 0%, and
                        // starts LoadTimer from DownloadTime with a download sound in IPSID. State
                        // 102 then keeps input disabled until the download finishes.
                        case 93://<- Download Prompt
                            Audios.PlaySoundFrontend(-1, "HACKING_CLICK");

                            SetCursorVisibility(false);

                            OpenLoadingProgress(true);

                            SetLoadingMessage("Downloading", 2);

                            SetLoadingTime(0, "0%");

                            LoadTimer = new VariableTimer(DownloadTime); //Duration
                            LoadTimer.Start();

                            IPSID = Audios.GetSoundID();
                            Audios.PlaySoundFrontend(IPSID, "HACKING_DOWNLOADING");

                            CurrentHack = 102;
                        break;
                    }

                    // While the state is still idle, the code is cleared. When a hack or download
                    // has started, the starting code (82, 83 or 93) stays in CurrentSelect but
                    // matches no case in the result switch.
                    if (CurrentHack == -1)
                    {
                        CurrentSelect = -1;
                    }
                }
            }
        }

        // Advances the state machine in CurrentHack. State 1 runs the timer, directional input and
        // result codes; 100 and 101 wait for any key after a loss or a win; 102 counts down the
        // download; 103 waits for any key to finish.
        switch (CurrentHack)
        {
            case 1: //Hack Type Pending

            // The timer advances by 1f per call. The remaining milliseconds are split by TimeSpan
            // into seconds and millisecond components (components, not totals) for SET_COUNTDOWN.
            HackTimer.Update(1f);
            TimeSpan countDown = TimeSpan.FromMilliseconds(HackTimer.Counter);

#region Key_Input
            // MoveTimer limits directional events to one burst per 100 ms. The four checks are
            // independent, so a diagonal press sends two events in the same frame. Events 8, 9, 10
            // and 11 go with up, down, left and right.
            if (Game.GameTime > MoveTimer)
            {
                // Keyboard and mouse use the movement controls, and any other input method uses
                // the phone directional controls; both send the same event numbers.
                if (Game.LastInputMethod == InputMethod.MouseAndKeyboard)
                {
                    if (Game.IsControlPressed(Control.MoveUpOnly))
                    {
                        MoveTimer = Game.GameTime + 100;

                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, "SET_INPUT_EVENT");
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, 8);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                    }

                        if (Game.IsControlPressed(Control.MoveDownOnly))
                    {
                        MoveTimer = Game.GameTime + 100;

                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, "SET_INPUT_EVENT");
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, 9);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                    }

                    if (Game.IsControlPressed(Control.MoveLeftOnly))
                    {
                        MoveTimer = Game.GameTime + 100;

                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, "SET_INPUT_EVENT");
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, 10);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                    }

                    if (Game.IsControlPressed(Control.MoveRightOnly))
                    {
                        MoveTimer = Game.GameTime + 100;

                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, "SET_INPUT_EVENT");
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, 11);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                    }                 
                }
                else
                {
                    if (Game.IsControlPressed(Control.PhoneUp))
                    {
                        MoveTimer = Game.GameTime + 100;

                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, "SET_INPUT_EVENT");
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, 8);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                    }

                        if (Game.IsControlPressed(Control.PhoneDown))
                    {
                        MoveTimer = Game.GameTime + 100;

                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, "SET_INPUT_EVENT");
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, 9);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                    }

                    if (Game.IsControlPressed(Control.PhoneLeft))
                    {
                        MoveTimer = Game.GameTime + 100;

                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, "SET_INPUT_EVENT");
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, 10);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                    }

                    if (Game.IsControlPressed(Control.PhoneRight))
                    {
                        MoveTimer = Game.GameTime + 100;

                        Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, Handle, "SET_INPUT_EVENT");
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, 11);
                        Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
                    }
                }
            }
#endregion

            Scaleforms.CallFunction(Handle, "SET_COUNTDOWN", 0.0f, (float)countDown.Seconds, (float)countDown.Milliseconds, -1082130432, -1082130432);

            // Time runs out when both components are zero. The current lives are sent again, the
            // failure sound plays, the countdown sound is stopped if it is still playing, and the
            // state moves to 100.
            if (countDown.Seconds < 1f && countDown.Milliseconds < 1f)
            {
                Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);

                Audios.PlaySoundFrontend(-1, "HACKING_FAILURE");
                Scaleforms.CallFunction(Handle, "SET_ROULETTE_OUTCOME", false, "Hack Failed");

                // IPSID is reset to -1 only when the sound was still playing and is stopped here.
                if (!Audios.HasSoundFinished(IPSID))
                {
                    Audios.StopSound(IPSID);
                    IPSID = -1;
                }
                CurrentHack = 100;
            }

            // Result codes from the movie while a minigame runs. Each handled case sets
            // CurrentSelect to -1 so it runs only once.
            switch (CurrentSelect)
            {
#region Brute_Force
                // A miss costs one life and never goes below zero. With 3 lives, the first two
                // misses leave 2 and then 1 and reset the roulette; the third leaves 0 and fails
                // the hack into state 100.
                case 87://<- Brute Force Lost
                    if (HackLives > 0)
                    {
                        HackLives--;
                    }

                    if (HackLives > 0)
                    {
                        Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);

                        Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                        Scaleforms.CallFunction(Handle, "RESET_ROULETTE");
                    }
                    if (!(HackLives > 0))
                    {
                        Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);

                        Audios.PlaySoundFrontend(-1, "HACKING_FAILURE");
                        Scaleforms.CallFunction(Handle, "SET_ROULETTE_OUTCOME", false, "Hack Failed");

                        if (!Audios.HasSoundFinished(IPSID))
                        {
                            Audios.StopSound(IPSID);
                            IPSID = -1;
                        }
                        CurrentHack = 100;
                    }

                    CurrentSelect = -1;
                break;

                //Won the hack.
                case 86:
                    // A brute-force win shows the success outcome, stops the countdown sound and
                    // enters state 101, where the next key press records the win.
                    Scaleforms.CallFunction(Handle, "SET_ROULETTE_OUTCOME", false, "Hack Success");

                    if (!Audios.HasSoundFinished(IPSID))
                    {
                        Audios.StopSound(IPSID);
                        IPSID = -1;
                    }
                    Audios.PlaySoundFrontend(-1, "HACKING_SUCCESS");
                    CurrentSelect = -1;
                    CurrentHack = 101;
                break;

                //Won a letter.
                case 92:
                    // A correctly guessed letter only plays a sound; the minigame keeps running.
                    Audios.PlaySoundFrontend(-1, "HACKING_CLICK_GOOD");
                    CurrentSelect = -1;
                break;

#endregion

#region Hack_Connect
                //Lost the hack.
                case 85:
                    // Uses the same life rule as brute force, but a remaining life needs no reset
                    // call, and failure is reported through SET_IP_OUTCOME.
                    if (HackLives > 0)
                    {
                        HackLives --;
                    }
                    if (HackLives > 0)
                    {
                        Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);
                        Audios.PlaySoundFrontend(-1, "HACKING_CLICK_BAD");
                    }
                    if (!(HackLives > 0))
                    {
                        Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);
                    
                        Audios.PlaySoundFrontend(-1, "HACKING_FAILURE");
                        Scaleforms.CallFunction(Handle, "SET_IP_OUTCOME", false, "Hack Failed");

                        if (!Audios.HasSoundFinished(IPSID))
                        {
                            Audios.StopSound(IPSID);
                            IPSID = -1;
                        }
                        CurrentHack = 100;
                    }
                    CurrentSelect = -1;
                break;

                //Won the hack.
                case 84:
                    // A Hack Connect win mirrors the brute-force win, but is reported through
                    // SET_IP_OUTCOME.
                    Scaleforms.CallFunction(Handle, "SET_IP_OUTCOME", false, "Hack Success");

                    if (!Audios.HasSoundFinished(IPSID))
                    {
                        Audios.StopSound(IPSID);
                        IPSID = -1;
                    }
                    Audios.PlaySoundFrontend(-1, "HACKING_SUCCESS");
                    CurrentSelect = -1;
                    CurrentHack = 101;
                break;

#endregion
            }
            break;

            case 100: //Lost Hack Continue
            // Enum.GetValues walks every Control value on each frame. The break after the first
            // just-pressed control makes the retry or return run once per press.
            foreach (Control control in Enum.GetValues(typeof(Control)))
            {
                if (Game.IsControlJustPressed(control))
                {
                    CloseApp();

                    // With SkipToHack, the same program is run again and HackTimer is restarted
                    // without creating a new timer. Otherwise RUN_PROGRAM 0 is sent and the state
                    // goes back to idle.
                    if (SkipToHack)
                    {
                        IPSID = Audios.GetSoundID();
                        Audios.PlaySoundFrontend(IPSID, "HACKING_COUNTDOWN_IP_FIND");
                        RunProgram(CurrentMG);
                        HackTimer.Start();

                        CurrentHack = 1;
                    }
                    else
                    {
                        RunProgram(0);

                        CurrentHack = -1;
                        CurrentMG = -1;
                    }

                    HackLives = 3;
                    // Lives go back to 3 through the hashed native call, not
                    // Scaleforms.CallFunction, with the fixed extra arguments shown.
                    Function.Call((Hash)0xD0837058AE2E4BEE, Handle, "SET_LIVES", HackLives, -1082130432, -1082130432, -1082130432, -1082130432);
                    break;
                }
            }
            break;

            case 101: //Complete
            foreach (Control control in Enum.GetValues(typeof(Control)))
            {
                if (Game.IsControlJustPressed(control))
                {
                    // The program that was running decides which completion flag is set, before
                    // CurrentMG is cleared.
                    switch (CurrentMG)
                    {
                        case 82:
                            HackConnect = true;
                        break;
                        case 83:
                            BruteForce = true;
                        break;
                    }

                    CurrentHack = -1;
                    CurrentMG = -1;

                    CloseApp();

                    HackLives = 3;
                    Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);

                    // A single-tool Hacktype counts as finished after its one win, while Both
                    // needs both flags. For example, Both with only BruteForce won leaves
                    // hasDownloads false and HackComplete unchanged, so the desktop returns, or
                    // Skip_Hack starts Hack Connect in this same frame.
                    bool hasDownloads = false;

                    switch (Hacktype)
                    {
                        case HackTypes.HackConnect:
                        case HackTypes.BruteForce:
                            hasDownloads = true;
                        break;
                        case HackTypes.Both:
                            if (HackConnect && BruteForce)
                            {
                                hasDownloads = true;
                            }
                        break;
                    }

                    // With DownloadData, the download viewer opens and HackComplete is left for
                    // state 103 to set. Without it, HackComplete is set here under the same
                    // conditions as hasDownloads.
                    if (hasDownloads && DownloadData)
                    {
                        OpenDownload(true);
                    }
                    else
                    {
                        switch (Hacktype)
                        {
                            case HackTypes.HackConnect:
                            case HackTypes.BruteForce:
                            HackComplete = true;
                            break;
                            case HackTypes.Both:
                                if (HackConnect && BruteForce)
                                {
                                    HackComplete = true;
                                }
                            break;
                        }
                    }

                    break;
                }
            }
            break;

            case 102: //Download files
            // On each frame the remaining seconds and a percentage are shown. The download ends
            // when the seconds and millisecond components both reach zero, which stops the
            // download sound and plays the finished sound.
            LoadTimer.Update(1f);
            TimeSpan downloadCountDown = TimeSpan.FromMilliseconds(LoadTimer.Counter);

            if (downloadCountDown.Seconds < 1f && downloadCountDown.Milliseconds < 1f)
            {
                if (!Audios.HasSoundFinished(IPSID))
                {
                    Audios.StopSound(IPSID);
                    IPSID = -1;
                }

                Audios.PlaySoundFrontend(-1, "HACKING_DOWNLOADED");

                CurrentHack = 103;
            }
            else
            {
                SetLoadingMessage(DownloadLabel, 1);

                // Uses integer arithmetic. With DownloadTimeInterval 11 and 6 seconds left, (11 -
                // 6) * 100 / 11 = 500 / 11 = 45 percent.
                SetLoadingProgress((((DownloadTimeInterval-downloadCountDown.Seconds)*100)/DownloadTimeInterval), true);

                SetLoadingTime(downloadCountDown.Seconds, "Time remaining");
            }
             
            break;

            // A key press after the download sets HackComplete and returns the state to idle.
            case 103: //Complete
            foreach (Control control in Enum.GetValues(typeof(Control)))
            {
                if (Game.IsControlJustPressed(control))
                {
                    CurrentHack = -1;
                    CurrentMG = -1;

                    HackComplete = true;
                    break;
                }
            }
            break;
        }


#region Skip_Hack
        // Runs after the state switch, so a win or loss handled this frame can hand straight over
        // to the next program. When idle, it starts the next unwon minigame: for Both, brute force
        // comes first and then Hack Connect. Nothing starts once the needed flags are set.
        if (SkipToHack)
        {
            if (CurrentHack == -1)
            {
                switch (Hacktype)
                {
                    case HackTypes.Both:
                        if (!BruteForce)
                        {
                            HackTimer = new VariableTimer(60000); //1 Mintute
                            HackTimer.Start();

                            // A new countdown sound is requested only when IPSID is -1, so a sound
                            // id still held is not replaced.
                            if (IPSID == -1)
                            {
                                IPSID = Audios.GetSoundID();
                                Audios.PlaySoundFrontend(IPSID, "HACKING_COUNTDOWN_IP_FIND");
                            }

                            HackLives = 3;

                            // RUN_PROGRAM is sent for 4, then 81, then the minigame id, in this
                            // order each time a skipped hack starts.
                            RunProgram(4);
                            RunProgram(81);
                            RunProgram(83);

                            Scaleforms.CallFunction(Handle, "SET_ROULETTE_WORD", Passwords[Maths.GetRandomIntInRange(0, Passwords.Length)]);
                            Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 0.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 1.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 2.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 3.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 4.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 5.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 6.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 7.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);

                            CurrentHack = 1;
                            CurrentMG = 83;
                            // CurrentSelect is set to the program code, which no result case in
                            // state 1 handles, so it has no effect until a new value is read from
                            // the movie.
                            CurrentSelect = 83;
                        }
                        else if(!HackConnect)
                        {
                            HackTimer = new VariableTimer(60000); //1 Mintute
                            HackTimer.Start();

                            if (IPSID == -1)
                            {
                                IPSID = Audios.GetSoundID();
                                Audios.PlaySoundFrontend(IPSID, "HACKING_COUNTDOWN_IP_FIND");
                            }

                            HackLives = 3;

                            RunProgram(4);
                            RunProgram(81);
                            RunProgram(82);

                            Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);
                            Function.Call((Hash)0xD0837058AE2E4BEE, Handle, "SET_SPEED", 10f, -1082130432, -1082130432, -1082130432, -1082130432);

                            CurrentHack = 1;
                            CurrentMG = 82;
                            CurrentSelect = 82;
                        }
                    break;

                    case HackTypes.BruteForce:
                        if (!BruteForce)
                        {
                            HackTimer = new VariableTimer(60000); //1 Mintute
                            HackTimer.Start();

                            if (IPSID == -1)
                            {
                                IPSID = Audios.GetSoundID();
                                Audios.PlaySoundFrontend(IPSID, "HACKING_COUNTDOWN_IP_FIND");
                            }

                            HackLives = 3;

                            RunProgram(4);
                            RunProgram(81);
                            RunProgram(83);

                            Scaleforms.CallFunction(Handle, "SET_ROULETTE_WORD", Passwords[Maths.GetRandomIntInRange(0, Passwords.Length)]);
                            Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 0.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 1.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 2.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 3.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 4.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 5.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 6.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);
                            Scaleforms.CallFunction(Handle, "SET_COLUMN_SPEED", 7.0f, Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 70f, 80f), -1082130432, -1082130432, -1082130432);

                            CurrentHack = 1;
                            CurrentMG = 83;
                            CurrentSelect = 83;
                        }
                    break;

                    case HackTypes.HackConnect:
                        if (!HackConnect)
                        {
                            HackTimer = new VariableTimer(60000); //1 Mintute
                            HackTimer.Start();

                            if (IPSID == -1)
                            {
                                IPSID = Audios.GetSoundID();
                                Audios.PlaySoundFrontend(IPSID, "HACKING_COUNTDOWN_IP_FIND");
                            }

                            HackLives = 3;

                            RunProgram(4);
                            RunProgram(81);
                            RunProgram(82);

                            Scaleforms.CallFunction(Handle, "SET_LIVES", HackLives);
                            Function.Call((Hash)0xD0837058AE2E4BEE, Handle, "SET_SPEED", 10f, -1082130432, -1082130432, -1082130432, -1082130432);

                            CurrentHack = 1;
                            CurrentMG = 82;
                            CurrentSelect = 82;
                        }
                    break;
                }
            }
        }
#endregion

#region Extras
        // Closes the popup and re-enables input on the first frame after the 3000 ms deadline;
        // while TryError is false this block does nothing.
        if (Game.GameTime > ErrorTimer && TryError)
        {
            OpenErrorPopup(false, "");

            TryError = false;
        }
#endregion

    }

    /// <summary>
    /// Set the scaleform background via ID (Enum)
    /// </summary>
    public void SetBackround(int bgEnum) => Scaleforms.CallFunction(Handle, "SET_BACKGROUND", bgEnum);

    /// <summary>
    /// This starts the program via a number. I referred to it as linux/unix style. It is more of a cause and effect reason why you need to run them in a particular order.
    /// </summary>
    public void RunProgram(int id) => Scaleforms.CallFunction(Handle, "RUN_PROGRAM", id);

    /// <summary>
    /// This will add new programs to the program scaleform internally named as Function records.
    /// Must be preceeded by SetupScaleform()
    /// </summary>
    public void AddProgram(int iconPos, int programEnum, string iconLabel) => Scaleforms.CallFunction(Handle, "ADD_PROGRAM", iconPos, programEnum, iconLabel);

    /// <summary>
    /// This will remove buttons from the scaleform usable by the user.
    /// </summary>
    public void RemoveButtons(string id) => Scaleforms.CallFunction(Handle, "REMOVE_BUTTONS", id);

    /// <summary>
    /// This will add usable buttons to the scaleform
    /// </summary>
    public void AddButtons(string id) => Scaleforms.CallFunction(Handle, "ADD_BUTTONS", id);

    /// <summary>
    /// Sets the mouse cursor through as a X and Y normalized via -1f - 1f.
    /// Optional: Input Normal for Controller
    /// </summary>
    public void SetCursor(Single posX, Single posY) => Scaleforms.CallFunction(Handle, "SET_CURSOR", posX, posY);

    /// <summary>
    /// This will move the cursor of the scaleform.
    /// Optional: Input Normal for controller
    /// </summary>
    /// <param name="posX"></param>
    /// <param name="posY"></param>
    public void MoveCursor(Single posX, Single posY) => Scaleforms.CallFunction(Handle, "MOVE_CURSOR", posX, posY);

    /// <summary>
    /// For setting the labels of the applications in the PC scaleform
    /// </summary>
    public void SetLabels(params string[] lbls) => Scaleforms.CallFunction(Handle, "SET_LABELS", lbls);

    /// <summary>
    /// Map, no function past its image.
    /// </summary>
    public void ShowMap() => Scaleforms.CallFunction(Handle, "SHOW_MAP");

    /// <summary>
    /// Map, no function past its image.
    /// </summary>
    public void HideMap() => Scaleforms.CallFunction(Handle, "HIDE_MAP");

    /// <summary>
    /// This will close the windowed app
    /// </summary>
    public void CloseApp() => Scaleforms.CallFunction(Handle, "CLOSE_APP");

    /// <summary>
    /// This will open a windowed app with a given ID. Might need anohter scaleform replapcement.
    /// </summary>
    public void OpenApp(int appID) => Scaleforms.CallFunction(Handle, "OPEN_APP", appID);

    /// <summary>
    /// This will open or close a message that appears in the middle of the scaleform as a windowed app.
    /// </summary>
    public void OpenErrorPopup(bool toggle, string msg) => Scaleforms.CallFunction(Handle, "OPEN_ERROR_POPUP", toggle, msg);

    /// <summary>
    /// This will turn the cursor on or off within the scaleform.
    /// </summary>
    public void SetCursorVisibility(bool toggle) => Scaleforms.CallFunction(Handle, "SET_CURSOR_VISIBILITY", toggle);

    /// <summary>
    /// This will open or close a loading progress bar. SetLoadingProgress, SetLoadingMessage, and SetLoadingTime are directly concomitant with this function.
    /// </summary>
    public void OpenLoadingProgress(bool toggle) => Scaleforms.CallFunction(Handle, "OPEN_LOADING_PROGRESS", toggle);

    /// <summary>
    /// This will set a percentage in the loading bar (but concomitant with OpenLoadingProgress)
    /// </summary>
    public void SetLoadingProgress(int percent, bool showPercent) => Scaleforms.CallFunction(Handle, "SET_LOADING_PROGRESS", percent, showPercent);

    /// <summary>
    /// This will set time countdown in the loading bar below the Set Loading Percentage. (concomitant with OpenLoadingProgress)
    /// </summary>
    public void SetLoadingTime(int secs, string lbl) => Scaleforms.CallFunction(Handle, "SET_LOADING_TIME", secs, lbl);

    /// <summary>
    /// This will set a message in the loading bar. (concomitant with OpenLoadingProgress)
    /// </summary>
    public void SetLoadingMessage(string msg, int size) => Scaleforms.CallFunction(Handle, "SET_LOADING_MESSAGE", msg, size);

    /// <summary>
    /// This will open a download viewer a the bottom, more credable function than SetLoadingProgress, SetLoadingMessage, and SetLoadingTime.
    /// </summary>
    public void OpenDownload(bool toggle) => Scaleforms.CallFunction(Handle, "OPEN_DOWNLOAD", toggle);

    /// <summary>
    /// This will clear all sounds for the Scaleform class
    /// </summary>
    public void Dispose()
    {
        // Stops the audio scene only if it is active, then stops the held sound and releases its
        // id, then frees the movie. Afterwards Handle is zero, so a later Update would load the
        // movie again.
        if (Audios.IsAudioSceneActive("AH_3B_HACKING_MG"))
        {
            Audios.StopAudioScene("AH_3B_HACKING_MG");
        }

        if (IPSID != -1)
        {
            Audios.StopSound(IPSID);
            Audios.ReleaseSoundID(IPSID);
            IPSID = -1;
        }

        if (Handle != 0)
        {
            DeleteScaleform();
        }
    }
}
