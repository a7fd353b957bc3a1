/*
 * Drives a scripted iFruit phone. ShowPhone loads the CELLPHONE_IFRUIT scaleform, fills its home
 * screen, adds the stored messages and contacts, and creates the phone prop and render target.
 * Each Run call ends the game's own cellphone scripts. While the phone is open, Run draws the
 * movie onto the phone render target, polls the current selection and turns cellphone controls
 * into scaleform input events and view changes. ClosePhone tears the phone down but keeps both
 * lists; Dispose also disposes every message and contact. RunScriptedPhoneCall blocks the script
 * with Wait while a call screen rings, then switches it to a connected state.
 */
using System.Collections.Generic;
using LanviTec.Scaleforms;
using LanviTec.Core;
using LanviTec.UI.iFruit.Elements;
using GTA;
using GTA.Native;
using GTA.UI;

namespace LanviTec.UI.iFruit
{
    public class iFruitController : iFruitScript
    {
        /// <summary>
        /// Run casts the selected home-screen index directly to this enum. Texts (index 1)
        /// therefore maps to TextMessages, and Contacts (index 2) maps to Contacts.
        /// </summary>
        public enum State { Home, TextMessages, Contacts }

        /// <summary>
        /// Handle of the loaded movie, targeted by every CallFunction here. It is 0 before
        /// ShowPhone and after ClosePhone.
        /// </summary>
        public int _scaleform { get; set; }
        /// <summary>
        /// Return-value token from the last GET_CURRENT_SELECTION request, which
        /// getCurrentSelection polls until its value is ready. It is not the selection itself.
        /// </summary>
        public int _getCurrentSelection { get; private set; } = 0;
        public int CurrentSelection { get; private set; }
        public State CurrentState { get; private set; }

        /// <summary>
        /// Game time in milliseconds after which the next selection request may be sent.
        /// </summary>
        public int SelectionInterval { get; private set; } = 0;

        public bool HasMobilePhoneOpen { get; private set; }

        /// <summary>
        /// While false, Run treats the phone as being on its home screen: Select opens an app view
        /// and Cancel closes the phone.
        /// </summary>
        public bool AreAnyAppsOpen { get; private set; }

        public bool IsOnScriptedPhoneCall { get; private set; }

        public List<Message> _messages = new List<Message>();

        public List<Contact> _contacts = new List<Contact>();

        /// <summary>
        /// Created in ShowPhone and released and nulled in ClosePhone.
        /// </summary>
        public RenderTarget _renderTarget;

        public iFruitController()
        {
            _messages = new List<Message>();

            _contacts = new List<Contact>();
        }

        public unsafe void ShowPhone()
        {
            // The returned handle is what every later call on this phone targets, including the
            // message and contact Add calls below.
            _scaleform = Scaleforms.Scaleforms.RequestScaleformMovie("CELLPHONE_IFRUIT", 5000);

            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SLEEP_MODE", false);

            // Setting up the soft keys with background colours.
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS", 2f, 1f, 2f, -1f, -1f, "CELL_205", 0, 0, 0, 0);
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS_COLOUR", 2f, 0, 255, 50);

            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS", 3f, 1f, 4f, -1f, -1f, "CELL_206", 0, 0, 0, 0);
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS_COLOUR", 3f, 255, 50, 0);

            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_THEME", 5);
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_BACKGROUND_IMAGE", 0);

            // List 1 is the home screen. It is cleared first so a repeated ShowPhone does not
            // stack entries. It is then filled with eight slots, each given as slot index, a
            // per-app number and the label three times. Only indices 1 (Texts) and 2 (Contacts)
            // are acted on by Run's Select handling.
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT_EMPTY", 1);

            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 1, 0, 4, "Email", "Email", "Email", "CELL_217", "CELL_217");
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 1, 1, 2, "Texts", "Texts", "Texts", "CELL_217", "CELL_217");
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 1, 2, 5, "Contacts", "Contacts", "Contacts", "CELL_217", "CELL_217");
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 1, 3, 14, "Play Quick Job", "Play Quick Job", "Play Quick Job", "CELL_217", "CELL_217");
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 1, 4, 12, "Job List", "Job List", "Job List", "CELL_217", "CELL_217");
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 1, 5, 24, "Settings", "Settings", "Settings", "CELL_217", "CELL_217");
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 1, 6, 1, "Snapmatic", "Snapmatic", "Snapmatic", "CELL_217", "CELL_217");
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 1, 7, 6, "Internet", "Internet", "Internet", "CELL_217", "CELL_217");

            // Switches the movie to view 1, the home list just filled.
            Scaleforms.Scaleforms.CallFunction(_scaleform, "DISPLAY_VIEW", 1f, 0f);

            // Messages write into list 6 and contacts into list 2 (see their Add). The null check
            // matters because Dispose sets both lists to null.
            if (_messages?.Count > 0)
            {
                foreach (var message in _messages)
                {
                    message.Add(_scaleform);
                }
            }

            if (_contacts?.Count > 0)
            {
                foreach (var contact in _contacts)
                {
                    contact.Add(_scaleform);
                }
            }

            // GET_MOBILE_PHONE_RENDER_ID writes through a pointer. That is why the method is
            // unsafe and reads into a local before copying it to _mobileRT, which drawScaleform
            // later uses as its render target.
            int mobileRT = 0;

            Function.Call(Hash.GET_MOBILE_PHONE_RENDER_ID, (void*)&mobileRT);

            _mobileRT = mobileRT;

            _renderTarget = new RenderTarget("npcphone", Game.GenerateHash("prop_npc_phone"));

            // Destroying first means a ShowPhone call while a phone prop already exists replaces
            // it rather than adding another.
            Function.Call(Hash.DESTROY_MOBILE_PHONE);

            Function.Call(Hash.CREATE_MOBILE_PHONE, 0);

            // The position offsets differ for HD and non-HD output, and the X offset scales with
            // the safe-zone size.
            if (Function.Call<bool>(Hash.GET_IS_HIDEF))
            {
                Function.Call(Hash.SET_MOBILE_PHONE_POSITION, Function.Call<float>(Hash.GET_SAFE_ZONE_SIZE) * 117.2f, -50.0f, -113f);
            }
            else
            {
                Function.Call(Hash.SET_MOBILE_PHONE_POSITION, Function.Call<float>(Hash.GET_SAFE_ZONE_SIZE) * 85.7f, -35f, -91.5f);
            }

            Function.Call(Hash.SET_MOBILE_PHONE_ROTATION, -90.0f, 0.0f, 0.0f);

            Function.Call(Hash.SET_MOBILE_PHONE_SCALE, 500f);

            // Run only draws and reads phone input once this is set.
            HasMobilePhoneOpen = true;
        }

        public int _mobileRT { get; private set; }

        /// <summary>
        /// Releases the prop, movie and render target, and resets selection and handles. Messages
        /// and contacts are kept as they are, so a later ShowPhone adds them again; Dispose
        /// disposes them.
        /// </summary>
        public void ClosePhone()
        {
            Function.Call(Hash.DESTROY_MOBILE_PHONE);

            Scaleforms.Scaleforms.DisposeScaleformMovie(_scaleform);

            // Both the pending token and the selection are cleared, so a reopened phone starts
            // from 0 instead of a stale value.
            _getCurrentSelection = 0;
            CurrentSelection = 0;
            _scaleform = 0;
            _mobileRT = 0;
            // Null-conditional because ClosePhone can run before any ShowPhone, for example from
            // Dispose.
            _renderTarget?.Release();
            _renderTarget = null;

            HasMobilePhoneOpen = false;
            IsOnScriptedPhoneCall = false;
        }

        /// <summary>
        /// Message.Dispose also disposes its Contact. A contact that is also in _contacts is then
        /// disposed again here, which only resets fields because its Txd is already null.
        /// </summary>
        public void Dispose()
        {
            ClosePhone();

            if (_messages?.Count > 0)
            {
                foreach (var message in _messages)
                {
                    message.Dispose();
                }
                _messages.Clear();
            }
            _messages = null;

            if (_contacts?.Count > 0)
            {
                foreach (var contact in _contacts)
                {
                    contact.Dispose();
                }
                _contacts.Clear();
            }
            _contacts = null;

            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Blocks the calling script while the call screen rings. It waits timeToDial ms when
        /// isDialing is false and timeToAnswer ms when it is true, then shows callState2 on the
        /// same view. The contact's texture dictionary is requested first so view 4 can show the
        /// caller picture.
        /// </summary>
        public void RunScriptedPhoneCall(Contact contact, string callState = "INCOMING CALL", string callState2 = "CONNECTED", bool isDialing = false, int timeToDial = 4000, int timeToAnswer = 6000)
        {
            Streamings.RequestStreamedTextureDict(contact.Txd, 120000);

            ShowPhone();

            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Menu_Navigate", "Phone_SoundSet_Default", true);

            var gameTime = 0;

            // The two branches differ only in which soft key gets a value other than -1 in its
            // third argument: key 2 for a call that is not dialing, key 3 when dialing.
            if (!isDialing)
            {
                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS", 2f, 1f, 5f, -1f, -1f, "CELL_205", 0, 0, 0, 0);

                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS_COLOUR", 2f, 0, 155, 255);

                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS", 3f, 1f, -1f, -1f, -1f, "CELL_206", 0, 0, 0, 0);

                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS_COLOUR", 3f, 255, 0, 15);
            }
            else
            {
                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS", 2f, 1f, -1f, -1f, -1f, "CELL_205", 0, 0, 0, 0);
                
                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS_COLOUR", 2f, 0, 155, 255);

                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS", 3f, 1f, 6f, -1f, -1f, "CELL_206", 0, 0, 0, 0);

                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS_COLOUR", 3f, 255, 0, 15);
            }

            // View 4 is the call screen. Its single slot 0 carries the contact's name, texture
            // dictionary and the callState text.
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT_EMPTY", 4);
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 4, 0, 2, contact.Name, contact.Txd, callState, "CELL_217", "CELL_217");
            Scaleforms.Scaleforms.CallFunction(_scaleform, "DISPLAY_VIEW", 4f, Function.Call<int>((Hash)0xBBDA792448DB5A89, 0));

            if (!isDialing)
            {
                Function.Call(Hash.PLAY_PED_RINGTONE, "PHONE_GENERIC_RING_03", Game.Player.Character, 1);

                // With the defaults, an incoming call rings for 4000 ms of game time and a dialed
                // one for 6000 ms. Each pass draws the movie and yields one frame with Wait(0), so
                // the screen stays visible throughout the wait.
                gameTime = Game.GameTime + timeToDial;

                while (Game.GameTime < gameTime)
                {
                    drawScaleform();
                    
                    Script.Wait(0);
                }
            }
            else
            {
                Function.Call(Hash.PLAY_PED_RINGTONE, "Dial_and_Remote_Ring", Game.Player.Character, 1);

                gameTime = Game.GameTime + timeToAnswer;

                while (Game.GameTime < gameTime)
                {
                    drawScaleform();

                    Script.Wait(0);
                }
            }

            // After the wait the ringtone stops and the screen is rebuilt with callState2 and the
            // dialing-style soft keys, whatever isDialing was.
            Function.Call(Hash.STOP_PED_RINGTONE, Game.Player.Character);

            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS", 2f, 1f, -1f, -1f, -1f, "CELL_205", 0, 0, 0, 0);
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS_COLOUR", 2f, 0, 155, 255);

            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS", 3f, 1f, 6f, -1f, -1f, "CELL_206", 0, 0, 0, 0);
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SOFT_KEYS_COLOUR", 3f, 255, 0, 15);

            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT_EMPTY", 4);
            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT", 4, 0, 2, contact.Name, contact.Txd, callState2, "CELL_217", "CELL_217");
            Scaleforms.Scaleforms.CallFunction(_scaleform, "DISPLAY_VIEW", 4f, Function.Call<int>((Hash)0xBBDA792448DB5A89, 0));

            // Because of this flag, cancel on a later Run hangs up and closes the phone (see the
            // cancel check there).
            IsOnScriptedPhoneCall = true;
        }

        /// <summary>
        /// Points drawing at the phone's render target (_mobileRT from ShowPhone) and draws the
        /// movie there. It then restores the default script render target so later draws in the
        /// frame reach the screen.
        /// </summary>
        private void drawScaleform()
        {
            Function.Call(Hash.SET_SCALEFORM_MOVIE_TO_USE_SUPER_LARGE_RT, _scaleform, 1);

            Function.Call(Hash.SET_SCALEFORM_MOVIE_TO_USE_SUPER_LARGE_RT, _scaleform, true);

            Function.Call(Hash.SET_TEXT_RENDER_ID, _mobileRT);

            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_ORDER, 4);

            Function.Call(Hash.SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU, 1);

            Function.Call(Hash.DRAW_SCALEFORM_MOVIE, _scaleform, 0.1f, 0.179f, 0.2f, 0.356f, 255, 255, 255, 255);

            Function.Call(Hash.SET_TEXT_RENDER_ID, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
        }

        /// <summary>
        /// Reads the selection in two steps. A new GET_CURRENT_SELECTION request goes out at most
        /// once per 100 ms, and every call checks whether the pending token's value is ready and
        /// copies it into CurrentSelection. Example: a request sent at game time 5000 sets
        /// SelectionInterval to 5100, so calls before 5100 only poll that token.
        /// </summary>
        private void getCurrentSelection()
        {
            if (Game.GameTime > SelectionInterval)
            {
                Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, _scaleform, "GET_CURRENT_SELECTION");

                _getCurrentSelection = Function.Call<int>(Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE);

                SelectionInterval = Game.GameTime + 100;
            }

            if (Function.Call<bool>(Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, _getCurrentSelection))
            {
                CurrentSelection = Function.Call<int>(Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_INT, _getCurrentSelection);
            }
        }

        public void Run()
        {
            // Ended on every call so the game's own phone scripts do not run alongside this phone.
            Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "cellphone_controller");

            Function.Call(Hash.TERMINATE_ALL_SCRIPTS_WITH_THIS_NAME, "cellphone_flashhand");

            // Drawing and selection polling need a valid _scaleform, so they only run while the
            // phone is open.
            if (HasMobilePhoneOpen)
            {
                drawScaleform();

                getCurrentSelection();
            }

            if (HasMobilePhoneOpen)
            {
                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_SLEEP_MODE", false);

                Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_TITLEBAR_TIME",
                    Function.Call<int>(Hash.GET_CLOCK_HOURS), Function.Call<int>(Hash.GET_CLOCK_MINUTES),
                    Function.Call<int>(Hash.GET_CLOCK_DAY_OF_WEEK));

                // Cancel closes the phone from the home screen, and hangs up a scripted call.
                if (Game.IsControlJustPressed(GTA.Control.CellphoneCancel) && (!AreAnyAppsOpen || IsOnScriptedPhoneCall))
                {
                    IsOnScriptedPhoneCall = false;

                    Function.Call(Hash.STOP_SCRIPTED_CONVERSATION);

                    ClosePhone();
                }

                if (Game.IsControlJustPressed(GTA.Control.CellphoneUp) || Game.IsControlJustPressed(GTA.Control.CellphoneScrollForward))
                {
                    // The first argument picks the direction sent to the movie: 1 for up, 3 for
                    // down, 4 for left and 2 for right. The other four values are the same in each
                    // call.
                    Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_INPUT_EVENT", 1f, -1082130432, -1082130432, -1082130432, -1082130432);

                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Menu_Navigate", "Phone_SoundSet_Default", true);
                }

                if (Game.IsControlJustPressed(GTA.Control.CellphoneDown) || Game.IsControlJustPressed(GTA.Control.CellphoneScrollBackward))
                {
                    Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_INPUT_EVENT", 3f, -1082130432, -1082130432, -1082130432, -1082130432);

                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Menu_Navigate", "Phone_SoundSet_Default", true);
                }

                if (Game.IsControlJustPressed(GTA.Control.CellphoneLeft) || Game.IsControlJustPressed(GTA.Control.CellphoneScrollForward))
                {
                    Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_INPUT_EVENT", 4f, -1082130432, -1082130432, -1082130432, -1082130432);

                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Menu_Navigate", "Phone_SoundSet_Default", true);
                }

                if (Game.IsControlJustPressed(GTA.Control.CellphoneRight) || Game.IsControlJustPressed(GTA.Control.CellphoneScrollBackward))
                {
                    Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_INPUT_EVENT", 2f, -1082130432, -1082130432, -1082130432, -1082130432);

                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Menu_Navigate", "Phone_SoundSet_Default", true);
                }


                // On the home screen, Select opens the Texts list (view 6) for index 1 or the
                // Contacts list (view 2) for index 2. Any other index shows no view but still sets
                // CurrentState from the index.
                if (!AreAnyAppsOpen)
                {
                    if (Game.IsControlJustPressed(GTA.Control.CellphoneSelect))
                    {
                        switch (CurrentSelection)
                        {
                            case 1:
                                Scaleforms.Scaleforms.CallFunction(_scaleform, "DISPLAY_VIEW", 6, 0);
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Menu_Accept", "Phone_SoundSet_Default", true);
                                break;
                            case 2:
                                Scaleforms.Scaleforms.CallFunction(_scaleform, "DISPLAY_VIEW", 2, 0);
                                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "Menu_Accept", "Phone_SoundSet_Default", true);
                                break;
                        }
                        CurrentState = (State)CurrentSelection;
                    }
                }
                else if (AreAnyAppsOpen)
                {
                    // With an app open, the TextMessages state rebuilds view 7 on every pass from
                    // the message at CurrentSelection: sender name, body wrapped in the textarea
                    // markup, and texture dictionary. CurrentSelection must therefore be a valid
                    // index into _messages.
                    switch (CurrentState)
                    {
                        case State.TextMessages:

                            Scaleforms.Scaleforms.CallFunction(_scaleform, "SET_DATA_SLOT_EMPTY", 7);

                            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, _scaleform, "SET_DATA_SLOT"); // Function name.

                            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 7); // Slot identifier.

                            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT, 0);
                                
                            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_PLAYER_NAME_STRING, _messages[CurrentSelection].Contact.Name);

                            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_PLAYER_NAME_STRING, "<textarea rows=\"1000\" cols=\"1000\">" + _messages[CurrentSelection]._message + "</textarea>");

                            Function.Call(Hash.SCALEFORM_MOVIE_METHOD_ADD_PARAM_PLAYER_NAME_STRING, _messages[CurrentSelection].Contact.Txd);

                            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);

                            Scaleforms.Scaleforms.CallFunction(_scaleform, "DISPLAY_VIEW", 7, 0, -1082130432, -1082130432, -1082130432);
                            break;
                    }

                    if (Game.IsControlJustPressed(GTA.Control.CellphoneCancel))
                    {
                        // Goes back to view 1, the home list.
                        Scaleforms.Scaleforms.CallFunction(_scaleform, "DISPLAY_VIEW", 1f, 0f);
                    }
                }
            }
            else
            {
                // While the phone is closed, CellphoneUp is the only input Run reacts to.
                if (Game.IsControlJustPressed(GTA.Control.CellphoneUp))
                {
                    ShowPhone();
                }
            }
        }

        /// <summary>
        /// Calls Dispose, which closes the phone and disposes every stored message and contact.
        /// </summary>
        public void Aborted()
        {
            Dispose();
        }
    }
}
