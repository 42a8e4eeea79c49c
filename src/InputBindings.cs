/*
 * Maps each game action (a KeyBind) to Unity key codes: one keyboard key with up to two modifiers,
 * one mouse button and one joystick button. CreateDefaultInputBindings builds an instance with an
 * entry for every KeyBind and fills in the default keys, and ReassignBinding overwrites an entry
 * later. On each call, CheckKeys polls Unity's Input and takes one of several paths. It can wake
 * the hidden GUI, or do nothing while a text box is open. Otherwise it reports matching bindings
 * to InputHandling, or, when CurrentMapping is set, it writes the next pressed key into that
 * binding. The static per-device key lists are filled once by the static constructor, and a static
 * scratch list is shared by every instance's CheckKeys.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputBindings
{
    /// <summary>
    /// When this is non-null, CheckKeys stops dispatching bindings and instead captures the next
    /// pressed key into this binding. CheckKeys leaves it set after writing a key, so capture
    /// continues on later calls until the caller sets it back to null.
    /// </summary>
    public InputKeyBinding CurrentMapping = null;
    /// <summary>
    /// Chooses which slot of CurrentMapping a captured key goes into, and which range of KeyCode
    /// values CheckKeys scans for it.
    /// </summary>
    public KeyBindMappingType CurrentMappingType = KeyBindMappingType.Keyboard;
    /// <summary>
    /// The keys for one action. A slot holding KeyCode.None is unused, and CheckKeys skips it. The
    /// modifier slots only matter when KeyboardKey is set, because they are checked only after the
    /// main key is found held.
    /// </summary>
    public class InputKeyBinding
    {
        /// <summary>
        /// Set only by the constructor and exposed read-only through Bind, so a binding's action
        /// cannot change after creation.
        /// </summary>
        private KeyBind bind;

        public KeyCode KeyboardKey = KeyCode.None;
        /// <summary>
        /// Each non-None modifier must be held together with KeyboardKey for the keyboard slot to
        /// match. Holding extra keys beyond these does not stop a match.
        /// </summary>
        public KeyCode KeyboardModifierKey1 = KeyCode.None;
        public KeyCode KeyboardModifierKey2 = KeyCode.None;
        /// <summary>
        /// The joystick and mouse slots are checked independently of the keyboard slot and of each
        /// other. If several devices are held at once, the same action gets LogKeyDown more than
        /// once in one CheckKeys call.
        /// </summary>
        public KeyCode JoystickKey = KeyCode.None;
        public KeyCode MouseKey = KeyCode.None;
        public InputKeyBinding( KeyBind Bind )
        {
            this.bind = Bind;
        }
        public KeyBind Bind
        {
            get
            {
                return this.bind;
            }
        }
    }
    /// <summary>
    /// Scratch list of keyboard matches for CheckKeys, reused instead of allocated on each call.
    /// Being static, it is shared by every instance. It is cleared at the start of each keyboard
    /// pass, not at the end, so it keeps the previous pass's entries in between.
    /// </summary>
    private static readonly List<KeyValuePair<KeyBind, InputBindings.InputKeyBinding>> CheckKeys_keyboardBindingsToFire = 
        new List<KeyValuePair<KeyBind, InputBindings.InputKeyBinding>>();

    /// <summary>
    /// One entry per action. CheckKeys visits the entries in the dictionary's enumeration order,
    /// and every matching entry is dispatched, not just the first.
    /// </summary>
    public Dictionary<KeyBind, InputKeyBinding> Bindings = new Dictionary<KeyBind, InputKeyBinding>();

    /// <summary>
    /// Per-device lists of selectable key codes, filled by the static constructor. Each list begins
    /// with KeyCode.None at index 0, so "no key" is always a choice.
    /// </summary>
    public static readonly List<KeyCode> KeyboardKeys = new List<KeyCode>();
    public static readonly List<KeyCode> KeyboardModifierKeys = new List<KeyCode>();
    public static readonly List<KeyCode> MouseKeys = new List<KeyCode>();
    public static readonly List<KeyCode> JoystickKeys = new List<KeyCode>();

    /// <summary>
    /// Private, so new instances can only be made inside this class, here through
    /// CreateDefaultInputBindings.
    /// </summary>
    private InputBindings()
    {
    }

    /// <summary>
    /// Runs once, before the class is first used, so the four lists are complete before any caller
    /// can read them.
    /// </summary>
    static InputBindings()
    {        
        // None goes in first in all four lists so that it sits at index 0 ahead of every real key.
        KeyboardKeys.Add( KeyCode.None );
        KeyboardModifierKeys.Add( KeyCode.None );
        MouseKeys.Add( KeyCode.None );
        JoystickKeys.Add( KeyCode.None );

        #region Keyboard Keys
        KeyboardKeys.Add( KeyCode.Backspace );
        KeyboardKeys.Add( KeyCode.Tab );
        KeyboardKeys.Add( KeyCode.Clear );
        KeyboardKeys.Add( KeyCode.Return );
        KeyboardKeys.Add( KeyCode.Pause );
        KeyboardKeys.Add( KeyCode.Escape );
        KeyboardKeys.Add( KeyCode.Space );
        KeyboardKeys.Add( KeyCode.Exclaim );
        KeyboardKeys.Add( KeyCode.DoubleQuote );
        KeyboardKeys.Add( KeyCode.Hash );
        KeyboardKeys.Add( KeyCode.Dollar );
        KeyboardKeys.Add( KeyCode.Ampersand );
        KeyboardKeys.Add( KeyCode.Quote );
        KeyboardKeys.Add( KeyCode.LeftParen );
        KeyboardKeys.Add( KeyCode.RightParen );
        KeyboardKeys.Add( KeyCode.Asterisk );
        KeyboardKeys.Add( KeyCode.Plus );
        KeyboardKeys.Add( KeyCode.Comma );
        KeyboardKeys.Add( KeyCode.Minus );
        KeyboardKeys.Add( KeyCode.Period );
        KeyboardKeys.Add( KeyCode.Slash );
        KeyboardKeys.Add( KeyCode.Alpha0 );
        KeyboardKeys.Add( KeyCode.Alpha1 );
        KeyboardKeys.Add( KeyCode.Alpha2 );
        KeyboardKeys.Add( KeyCode.Alpha3 );
        KeyboardKeys.Add( KeyCode.Alpha4 );
        KeyboardKeys.Add( KeyCode.Alpha5 );
        KeyboardKeys.Add( KeyCode.Alpha6 );
        KeyboardKeys.Add( KeyCode.Alpha7 );
        KeyboardKeys.Add( KeyCode.Alpha8 );
        KeyboardKeys.Add( KeyCode.Alpha9 );
        KeyboardKeys.Add( KeyCode.Colon );
        KeyboardKeys.Add( KeyCode.Semicolon );
        KeyboardKeys.Add( KeyCode.Less );
        KeyboardKeys.Add( KeyCode.Equals );
        KeyboardKeys.Add( KeyCode.Greater );
        KeyboardKeys.Add( KeyCode.Question );
        KeyboardKeys.Add( KeyCode.At );
        KeyboardKeys.Add( KeyCode.LeftBracket );
        KeyboardKeys.Add( KeyCode.Backslash );
        KeyboardKeys.Add( KeyCode.RightBracket );
        KeyboardKeys.Add( KeyCode.Caret );
        KeyboardKeys.Add( KeyCode.Underscore );
        KeyboardKeys.Add( KeyCode.BackQuote );
        KeyboardKeys.Add( KeyCode.A );
        KeyboardKeys.Add( KeyCode.B );
        KeyboardKeys.Add( KeyCode.C );
        KeyboardKeys.Add( KeyCode.D );
        KeyboardKeys.Add( KeyCode.E );
        KeyboardKeys.Add( KeyCode.F );
        KeyboardKeys.Add( KeyCode.G );
        KeyboardKeys.Add( KeyCode.H );
        KeyboardKeys.Add( KeyCode.I );
        KeyboardKeys.Add( KeyCode.J );
        KeyboardKeys.Add( KeyCode.K );
        KeyboardKeys.Add( KeyCode.L );
        KeyboardKeys.Add( KeyCode.M );
        KeyboardKeys.Add( KeyCode.N );
        KeyboardKeys.Add( KeyCode.O );
        KeyboardKeys.Add( KeyCode.P );
        KeyboardKeys.Add( KeyCode.Q );
        KeyboardKeys.Add( KeyCode.R );
        KeyboardKeys.Add( KeyCode.S );
        KeyboardKeys.Add( KeyCode.T );
        KeyboardKeys.Add( KeyCode.U );
        KeyboardKeys.Add( KeyCode.V );
        KeyboardKeys.Add( KeyCode.W );
        KeyboardKeys.Add( KeyCode.X );
        KeyboardKeys.Add( KeyCode.Y );
        KeyboardKeys.Add( KeyCode.Z );
        KeyboardKeys.Add( KeyCode.Delete );
        KeyboardKeys.Add( KeyCode.Keypad0 );
        KeyboardKeys.Add( KeyCode.Keypad1 );
        KeyboardKeys.Add( KeyCode.Keypad2 );
        KeyboardKeys.Add( KeyCode.Keypad3 );
        KeyboardKeys.Add( KeyCode.Keypad4 );
        KeyboardKeys.Add( KeyCode.Keypad5 );
        KeyboardKeys.Add( KeyCode.Keypad6 );
        KeyboardKeys.Add( KeyCode.Keypad7 );
        KeyboardKeys.Add( KeyCode.Keypad8 );
        KeyboardKeys.Add( KeyCode.Keypad9 );
        KeyboardKeys.Add( KeyCode.KeypadPeriod );
        KeyboardKeys.Add( KeyCode.KeypadDivide );
        KeyboardKeys.Add( KeyCode.KeypadMultiply );
        KeyboardKeys.Add( KeyCode.KeypadMinus );
        KeyboardKeys.Add( KeyCode.KeypadPlus );
        KeyboardKeys.Add( KeyCode.KeypadEnter );
        KeyboardKeys.Add( KeyCode.KeypadEquals );
        KeyboardKeys.Add( KeyCode.UpArrow );
        KeyboardKeys.Add( KeyCode.DownArrow );
        KeyboardKeys.Add( KeyCode.RightArrow );
        KeyboardKeys.Add( KeyCode.LeftArrow );
        KeyboardKeys.Add( KeyCode.Insert );
        KeyboardKeys.Add( KeyCode.Home );
        KeyboardKeys.Add( KeyCode.End );
        KeyboardKeys.Add( KeyCode.PageUp );
        KeyboardKeys.Add( KeyCode.PageDown );
        KeyboardKeys.Add( KeyCode.F1 );
        KeyboardKeys.Add( KeyCode.F2 );
        KeyboardKeys.Add( KeyCode.F3 );
        KeyboardKeys.Add( KeyCode.F4 );
        KeyboardKeys.Add( KeyCode.F5 );
        KeyboardKeys.Add( KeyCode.F6 );
        KeyboardKeys.Add( KeyCode.F7 );
        KeyboardKeys.Add( KeyCode.F8 );
        KeyboardKeys.Add( KeyCode.F9 );
        KeyboardKeys.Add( KeyCode.F10 );
        KeyboardKeys.Add( KeyCode.F11 );
        KeyboardKeys.Add( KeyCode.F12 );
        KeyboardKeys.Add( KeyCode.F13 );
        KeyboardKeys.Add( KeyCode.F14 );
        KeyboardKeys.Add( KeyCode.F15 );
        // The shift, control and alt keys are also valid main keys, as the LeftControl defaults
        // further down rely on.
        KeyboardKeys.Add( KeyCode.LeftShift );
        KeyboardKeys.Add( KeyCode.RightShift );
        KeyboardKeys.Add( KeyCode.LeftControl );
        KeyboardKeys.Add( KeyCode.RightControl );
        KeyboardKeys.Add( KeyCode.LeftAlt );
        KeyboardKeys.Add( KeyCode.RightAlt );
        // Only these six keys are offered as modifiers. The capture path in CheckKeys does not
        // consult this list, though, and will accept any keyboard code for a modifier slot.
        KeyboardModifierKeys.Add( KeyCode.LeftShift );
        KeyboardModifierKeys.Add( KeyCode.RightShift );
        KeyboardModifierKeys.Add( KeyCode.LeftControl );
        KeyboardModifierKeys.Add( KeyCode.RightControl );
        KeyboardModifierKeys.Add( KeyCode.LeftAlt );
        KeyboardModifierKeys.Add( KeyCode.RightAlt );
        #endregion

        #region Mouse Keys
        // Mouse buttons 0 through 6, the same span the Mouse capture loop in CheckKeys scans.
        MouseKeys.Add( KeyCode.Mouse0 );
        MouseKeys.Add( KeyCode.Mouse1 );
        MouseKeys.Add( KeyCode.Mouse2 );
        MouseKeys.Add( KeyCode.Mouse3 );
        MouseKeys.Add( KeyCode.Mouse4 );
        MouseKeys.Add( KeyCode.Mouse5 );
        MouseKeys.Add( KeyCode.Mouse6 );
        #endregion

        #region Joystick Keys
        // The generic JoystickButton codes come first, followed by 20 buttons each for joysticks
        // 1, 2 and 3 listed explicitly.
        JoystickKeys.Add( KeyCode.JoystickButton0 );
        JoystickKeys.Add( KeyCode.JoystickButton1 );
        JoystickKeys.Add( KeyCode.JoystickButton2 );
        JoystickKeys.Add( KeyCode.JoystickButton3 );
        JoystickKeys.Add( KeyCode.JoystickButton4 );
        JoystickKeys.Add( KeyCode.JoystickButton5 );
        JoystickKeys.Add( KeyCode.JoystickButton6 );
        JoystickKeys.Add( KeyCode.JoystickButton7 );
        JoystickKeys.Add( KeyCode.JoystickButton8 );
        JoystickKeys.Add( KeyCode.JoystickButton9 );
        JoystickKeys.Add( KeyCode.JoystickButton10 );
        JoystickKeys.Add( KeyCode.JoystickButton11 );
        JoystickKeys.Add( KeyCode.JoystickButton12 );
        JoystickKeys.Add( KeyCode.JoystickButton13 );
        JoystickKeys.Add( KeyCode.JoystickButton14 );
        JoystickKeys.Add( KeyCode.JoystickButton15 );
        JoystickKeys.Add( KeyCode.JoystickButton16 );
        JoystickKeys.Add( KeyCode.JoystickButton17 );
        JoystickKeys.Add( KeyCode.JoystickButton18 );
        JoystickKeys.Add( KeyCode.JoystickButton19 );
        JoystickKeys.Add( KeyCode.Joystick1Button0 );
        JoystickKeys.Add( KeyCode.Joystick1Button1 );
        JoystickKeys.Add( KeyCode.Joystick1Button2 );
        JoystickKeys.Add( KeyCode.Joystick1Button3 );
        JoystickKeys.Add( KeyCode.Joystick1Button4 );
        JoystickKeys.Add( KeyCode.Joystick1Button5 );
        JoystickKeys.Add( KeyCode.Joystick1Button6 );
        JoystickKeys.Add( KeyCode.Joystick1Button7 );
        JoystickKeys.Add( KeyCode.Joystick1Button8 );
        JoystickKeys.Add( KeyCode.Joystick1Button9 );
        JoystickKeys.Add( KeyCode.Joystick1Button10 );
        JoystickKeys.Add( KeyCode.Joystick1Button11 );
        JoystickKeys.Add( KeyCode.Joystick1Button12 );
        JoystickKeys.Add( KeyCode.Joystick1Button13 );
        JoystickKeys.Add( KeyCode.Joystick1Button14 );
        JoystickKeys.Add( KeyCode.Joystick1Button15 );
        JoystickKeys.Add( KeyCode.Joystick1Button16 );
        JoystickKeys.Add( KeyCode.Joystick1Button17 );
        JoystickKeys.Add( KeyCode.Joystick1Button18 );
        JoystickKeys.Add( KeyCode.Joystick1Button19 );
        JoystickKeys.Add( KeyCode.Joystick2Button0 );
        JoystickKeys.Add( KeyCode.Joystick2Button1 );
        JoystickKeys.Add( KeyCode.Joystick2Button2 );
        JoystickKeys.Add( KeyCode.Joystick2Button3 );
        JoystickKeys.Add( KeyCode.Joystick2Button4 );
        JoystickKeys.Add( KeyCode.Joystick2Button5 );
        JoystickKeys.Add( KeyCode.Joystick2Button6 );
        JoystickKeys.Add( KeyCode.Joystick2Button7 );
        JoystickKeys.Add( KeyCode.Joystick2Button8 );
        JoystickKeys.Add( KeyCode.Joystick2Button9 );
        JoystickKeys.Add( KeyCode.Joystick2Button10 );
        JoystickKeys.Add( KeyCode.Joystick2Button11 );
        JoystickKeys.Add( KeyCode.Joystick2Button12 );
        JoystickKeys.Add( KeyCode.Joystick2Button13 );
        JoystickKeys.Add( KeyCode.Joystick2Button14 );
        JoystickKeys.Add( KeyCode.Joystick2Button15 );
        JoystickKeys.Add( KeyCode.Joystick2Button16 );
        JoystickKeys.Add( KeyCode.Joystick2Button17 );
        JoystickKeys.Add( KeyCode.Joystick2Button18 );
        JoystickKeys.Add( KeyCode.Joystick2Button19 );
        JoystickKeys.Add( KeyCode.Joystick3Button0 );
        JoystickKeys.Add( KeyCode.Joystick3Button1 );
        JoystickKeys.Add( KeyCode.Joystick3Button2 );
        JoystickKeys.Add( KeyCode.Joystick3Button3 );
        JoystickKeys.Add( KeyCode.Joystick3Button4 );
        JoystickKeys.Add( KeyCode.Joystick3Button5 );
        JoystickKeys.Add( KeyCode.Joystick3Button6 );
        JoystickKeys.Add( KeyCode.Joystick3Button7 );
        JoystickKeys.Add( KeyCode.Joystick3Button8 );
        JoystickKeys.Add( KeyCode.Joystick3Button9 );
        JoystickKeys.Add( KeyCode.Joystick3Button10 );
        JoystickKeys.Add( KeyCode.Joystick3Button11 );
        JoystickKeys.Add( KeyCode.Joystick3Button12 );
        JoystickKeys.Add( KeyCode.Joystick3Button13 );
        JoystickKeys.Add( KeyCode.Joystick3Button14 );
        JoystickKeys.Add( KeyCode.Joystick3Button15 );
        JoystickKeys.Add( KeyCode.Joystick3Button16 );
        JoystickKeys.Add( KeyCode.Joystick3Button17 );
        JoystickKeys.Add( KeyCode.Joystick3Button18 );
        JoystickKeys.Add( KeyCode.Joystick3Button19 );
        #endregion
    }

    /// <summary>
    /// Steps through each integer value from KeyBind.Escape up to, but not including,
    /// KeyBind.Length, and creates a binding for every one. Values with no case in the switch keep
    /// all five slots at None, so Bindings holds an entry for every action even when it has no
    /// default key.
    /// </summary>
    public static InputBindings CreateDefaultInputBindings()
    {
        InputBindings retval = new InputBindings();
        InputKeyBinding inputBinding;

        for ( KeyBind bind = KeyBind.Escape; bind < KeyBind.Length; bind++ )
        {
            inputBinding = new InputKeyBinding( bind );
            // The binding is stored before the switch runs. The switch then sets keys on that same
            // object, so nothing needs to be stored again afterwards.
            retval.Bindings[bind] = inputBinding;

            switch ( bind )
            {
                case KeyBind.Escape: inputBinding.KeyboardKey = KeyCode.Escape; break;

                case KeyBind.LeftClickActsAsRightClick_UKB1: inputBinding.KeyboardKey = KeyCode.Z; break;

                case KeyBind.Control: inputBinding.KeyboardKey = KeyCode.LeftControl; break;

                case KeyBind.Debug: inputBinding.KeyboardKey = KeyCode.F3; break;
                case KeyBind.SpeedUpBlocks: inputBinding.KeyboardKey = KeyCode.Space; break;
                case KeyBind.SimSpeedPlus: inputBinding.KeyboardKey = KeyCode.Equals; break;
                case KeyBind.SimSpeedMinus: inputBinding.KeyboardKey = KeyCode.Minus; break;
                case KeyBind.HintsModeToggle: inputBinding.KeyboardKey = KeyCode.F1; break;
                case KeyBind.DebugMustAuthCyclesIncrement: inputBinding.KeyboardKey = KeyCode.F4; break;
                case KeyBind.DebugAuthCycles: inputBinding.KeyboardKey = KeyCode.F5; break;

                case KeyBind.SecondaryBlockDrag: inputBinding.KeyboardKey = KeyCode.F; break;
                case KeyBind.SecondaryBlockReverseDrag: inputBinding.KeyboardKey = KeyCode.V; break;
                case KeyBind.SecondaryBlockEmit: inputBinding.KeyboardKey = KeyCode.G; break;

                // LeftArrow and RightArrow are also the defaults for the AdventureMap moves below.
                // CheckKeys fires every binding whose keys match, so one press of the arrow
                // reports both actions.
                case KeyBind.SecondaryCursorMoveUp: inputBinding.KeyboardKey = KeyCode.UpArrow; break;
                case KeyBind.SecondaryCursorMoveDown: inputBinding.KeyboardKey = KeyCode.DownArrow; break;
                case KeyBind.SecondaryCursorMoveLeft: inputBinding.KeyboardKey = KeyCode.LeftArrow; break;
                case KeyBind.SecondaryCursorMoveRight: inputBinding.KeyboardKey = KeyCode.RightArrow; break;

                case KeyBind.AdventureMapMoveLeft: inputBinding.KeyboardKey = KeyCode.LeftArrow; break;
                case KeyBind.AdventureMapMoveRight: inputBinding.KeyboardKey = KeyCode.RightArrow; break;

                // This default is a mouse button only, middle button Mouse2, with no keyboard key.
                case KeyBind.MouseManuallyMarkBlock_4: inputBinding.MouseKey = KeyCode.Mouse2; break;

                case KeyBind.SecondaryManuallyMarkBlock: inputBinding.KeyboardKey = KeyCode.M; break;
                case KeyBind.SecondaryManuallyMarkBlock_2: inputBinding.KeyboardKey = KeyCode.N; break;
                case KeyBind.SecondaryManuallyMarkBlock_3: inputBinding.KeyboardKey = KeyCode.B; break;
                case KeyBind.SecondaryGoBackToLastMark_1: inputBinding.KeyboardKey = KeyCode.L; break;
                case KeyBind.SecondaryGoBackToLastMark_2: inputBinding.KeyboardKey = KeyCode.K; break;
                case KeyBind.SecondaryGoBackToLastMark_3: inputBinding.KeyboardKey = KeyCode.J; break;
                case KeyBind.SecondaryGoBackToLastMark_4: inputBinding.KeyboardKey = KeyCode.H; break;
                // M plus LeftControl shares its main key with SecondaryManuallyMarkBlock. With
                // Ctrl+M held, both bindings match in CheckKeys' first pass. In the second pass
                // the plain-M binding sees that ClearMarks needs a modifier it lacks, so it is
                // skipped and only ClearMarks fires. With M alone, ClearMarks fails its modifier
                // check and MarkBlock fires.
                case KeyBind.SecondaryClearMarks: inputBinding.KeyboardKey = KeyCode.M; inputBinding.KeyboardModifierKey1 = KeyCode.LeftControl; break;
                case KeyBind.SecondarySetDirectionUp: inputBinding.KeyboardKey = KeyCode.W; break;
                case KeyBind.SecondarySetDirectionDown: inputBinding.KeyboardKey = KeyCode.S; break;
                case KeyBind.SecondarySetDirectionLeft: inputBinding.KeyboardKey = KeyCode.A; break;
                case KeyBind.SecondarySetDirectionRight: inputBinding.KeyboardKey = KeyCode.D; break;

                case KeyBind.TertiaryBlockDrag: inputBinding.KeyboardKey = KeyCode.KeypadPlus; break;
                case KeyBind.TertiaryBlockReverseDrag: inputBinding.KeyboardKey = KeyCode.KeypadMinus; break;
                case KeyBind.TertiaryBlockEmit: inputBinding.KeyboardKey = KeyCode.Keypad0; break;

                case KeyBind.TertiaryCursorMoveUp: inputBinding.KeyboardKey = KeyCode.Keypad8; break;
                case KeyBind.TertiaryCursorMoveDown: inputBinding.KeyboardKey = KeyCode.Keypad5; break;
                case KeyBind.TertiaryCursorMoveLeft: inputBinding.KeyboardKey = KeyCode.Keypad4; break;
                case KeyBind.TertiaryCursorMoveRight: inputBinding.KeyboardKey = KeyCode.Keypad6; break;

                case KeyBind.TertiaryManuallyMarkBlock: inputBinding.KeyboardKey = KeyCode.Keypad1; break;
                // These cases set None explicitly, which is the same as leaving the slot at its
                // default, so these actions start unbound.
                case KeyBind.TertiaryClearMarks: inputBinding.KeyboardKey = KeyCode.None; break;
                case KeyBind.TertiaryManuallyMarkBlock_2: inputBinding.KeyboardKey = KeyCode.Keypad2; break;
                case KeyBind.TertiaryManuallyMarkBlock_3: inputBinding.KeyboardKey = KeyCode.Keypad3; break;
                case KeyBind.TertiaryGoBackToLastMark_1: inputBinding.KeyboardKey = KeyCode.None; break;
                case KeyBind.TertiaryGoBackToLastMark_2: inputBinding.KeyboardKey = KeyCode.None; break;
                case KeyBind.TertiaryGoBackToLastMark_3: inputBinding.KeyboardKey = KeyCode.None; break;
                case KeyBind.TertiarySetDirectionUp: inputBinding.KeyboardKey = KeyCode.None; break;
                case KeyBind.TertiarySetDirectionDown: inputBinding.KeyboardKey = KeyCode.None; break;
                case KeyBind.TertiarySetDirectionLeft: inputBinding.KeyboardKey = KeyCode.None; break;
                case KeyBind.TertiarySetDirectionRight: inputBinding.KeyboardKey = KeyCode.None; break;
                case KeyBind.TertiaryGoBackToLastMark_4: inputBinding.KeyboardKey = KeyCode.None; break;

                case KeyBind.TertiarySpeedUpBlocks: inputBinding.KeyboardKey = KeyCode.None; break;
                // LeftControl is also the main key of KeyBind.Control. Both bindings have no
                // modifiers, so neither suppresses the other, and holding LeftControl reports both
                // actions.
                case KeyBind.SecondaryMakeSpeedUpBlocksUltraFast: inputBinding.KeyboardKey = KeyCode.LeftControl; break; //we only want this to be usable from Secondary
                case KeyBind.TertiaryMakeSpeedUpBlocksUltraFast: inputBinding.KeyboardKey = KeyCode.None; break;
                
            }
        }
        return retval;
    }

    /// <summary>
    /// Creates the entry if the action has none yet, then overwrites all five slots together. Pass
    /// KeyCode.None to clear a slot, and pass a slot's current value to keep it. No check is made
    /// against other bindings using the same keys.
    /// </summary>
    public void ReassignBinding( KeyBind BindToReassign, KeyCode KeyboardKey, KeyCode KeyboardModifierKey1, KeyCode KeyboardModifierKey2, KeyCode MouseKey, KeyCode JoystickKey )
    {
        if ( !this.Bindings.ContainsKey( BindToReassign ) )
        {
            InputKeyBinding newBinding = new InputKeyBinding( BindToReassign );
            this.Bindings[BindToReassign] = newBinding;
        }
        this.Bindings[BindToReassign].KeyboardKey = KeyboardKey;
        this.Bindings[BindToReassign].KeyboardModifierKey1 = KeyboardModifierKey1;
        this.Bindings[BindToReassign].KeyboardModifierKey2 = KeyboardModifierKey2;
        this.Bindings[BindToReassign].MouseKey = MouseKey;
        this.Bindings[BindToReassign].JoystickKey = JoystickKey;
    }
    /// <summary>
    /// Runs in a fixed order: first clear InputHandling's logged key downs, then either wake the
    /// GUI, stop while typing, dispatch bindings, or capture a key for CurrentMapping.
    /// </summary>
    public void CheckKeys()
    {
        // Runs before every early return below, so it happens on every call, including calls that
        // dispatch nothing.
        InputHandling.Instance.ClearKeyDowns();
        // While the GUI is hidden, the first key or mouse press only turns the GUI back on and is
        // consumed. No binding fires for that press.
        if(!ZenmevelGUIManager.Instance.ShouldRenderAnyGUI && Input.anyKeyDown)
        {
            ZenmevelGUIManager.Instance.ShouldRenderAnyGUI = true;
            return;
        }
        else if ( ZenmevelGUIManager.Instance.GetHasOpenTextboxWindow() )
            return; //no keybinding during this! We're typing!
        else if ( this.CurrentMapping == null )
        {
            // OnAnyKeyDown is called on a press whether or not any binding matches, and before any
            // binding is dispatched.
            if ( Input.anyKeyDown )
                InputHandling.Instance.OnAnyKeyDown();
            
            if ( Input.anyKey ) //must do it this way, otherwise we'll get spammy key-presses, because anyKey is always true if any key is held down
            {
                // First pass: keyboard matches are collected into the scratch list, while joystick
                // and mouse matches are reported at once.
                CheckKeys_keyboardBindingsToFire.Clear();
                InputKeyBinding inputBinding;
                KeyBind currentBind;
                foreach ( KeyValuePair<KeyBind, InputKeyBinding> entry in this.Bindings )
                {
                    currentBind = entry.Key;
                    inputBinding = entry.Value;
                    // A keyboard match needs the main key held and every non-None modifier held. A
                    // binding for plain M therefore also matches while Ctrl+M is held, which the
                    // second pass sorts out.
                    if ( inputBinding.KeyboardKey != KeyCode.None )
                    {
                        if ( Input.GetKey( inputBinding.KeyboardKey ) )
                        {
                            if ( inputBinding.KeyboardModifierKey1 != KeyCode.None )
                            {
                                if ( !Input.GetKey( inputBinding.KeyboardModifierKey1 ) )
                                    continue; //end this mapping, don't pick it up.
                            }
                            if ( inputBinding.KeyboardModifierKey2 != KeyCode.None )
                            {
                                if ( !Input.GetKey( inputBinding.KeyboardModifierKey2 ) )
                                    continue; //end this mapping, don't pick it up.
                            }
                            CheckKeys_keyboardBindingsToFire.Add( entry );
                        }
                    }
                    // Joystick presses skip the modifier rules. OnKeyDownFirst fires only on the
                    // call where the button goes down, and LogKeyDown fires on every call while it
                    // is held.
                    if ( inputBinding.JoystickKey != KeyCode.None )
                    {
                        if ( Input.GetKey( inputBinding.JoystickKey ) )
                        {
                            if ( Input.GetKeyDown( inputBinding.JoystickKey ) )
                                InputHandling.Instance.OnKeyDownFirst( currentBind ); //This is the FIRST time 
                            InputHandling.Instance.LogKeyDown( currentBind );
                        }
                    }
                    // Mouse buttons are handled like the joystick slot: OnKeyDownFirst on the
                    // press, then LogKeyDown on every call while held.
                    if ( inputBinding.MouseKey != KeyCode.None )
                    {
                        if ( Input.GetKey( inputBinding.MouseKey ) )
                        {
                            if ( Input.GetKeyDown( inputBinding.MouseKey ) )
                                InputHandling.Instance.OnKeyDownFirst( currentBind ); //This is the FIRST time 
                            InputHandling.Instance.LogKeyDown( currentBind );
                        }
                    }
                }
                // Second pass: each keyboard candidate is compared with every candidate, including
                // itself. It is dropped when another candidate has the same main key and fills a
                // modifier slot that this one leaves at None. Comparing with itself never drops
                // it, because both sides of the test would need to differ.
                InputBindings.InputKeyBinding relativeBinding;
                bool hasRelativeMatch;
                foreach ( KeyValuePair<KeyBind, InputKeyBinding> entry in CheckKeys_keyboardBindingsToFire )
                {
                    currentBind = entry.Key;
                    inputBinding = entry.Value;
                    hasRelativeMatch = false;
                    foreach ( KeyValuePair<KeyBind, InputKeyBinding> relativeMatch in CheckKeys_keyboardBindingsToFire )
                    {
                        relativeBinding = relativeMatch.Value;
                        // Example: A is M with Ctrl, B is M with Ctrl and Shift, and all three
                        // keys are held. A sees B's modifier2 set while its own is None, so A is
                        // skipped and only B fires. The test goes slot by slot, so a binding with
                        // a modifier1 does not suppress one with only a modifier2.
                        if ( relativeBinding.KeyboardKey == inputBinding.KeyboardKey )
                        {
                            //ok, our primary is similar. Time to see if there's a ModifierKey1 on the relative bind but not the inputBinding...
                            if ( relativeBinding.KeyboardModifierKey1 != KeyCode.None 
                                && inputBinding.KeyboardModifierKey1 == KeyCode.None )
                            {
                                hasRelativeMatch = true;
                                break;
                            }
                            //and do this for both modifiers
                            if ( relativeBinding.KeyboardModifierKey2 != KeyCode.None
                                 && inputBinding.KeyboardModifierKey2 == KeyCode.None )
                            {
                                hasRelativeMatch = true;
                                break;
                            }
                        }
                    }
                    if ( hasRelativeMatch )
                        continue; //skip this one, a better version will fire up.
                    //this is the FIRST keydown time, so we have to do it through onkeydown
                    if ( Input.GetKeyDown( inputBinding.KeyboardKey ) )
                        InputHandling.Instance.OnKeyDownFirst( currentBind );
                    //and then throw it through the regular call, so it can go through keydown and keydown repeat identically
                    InputHandling.Instance.LogKeyDown( currentBind );


                }
            }
        }
        else
        {
            // Capture only reacts on calls where something new goes down. Keys already held when
            // capture starts are ignored until they are pressed again.
            if ( Input.anyKeyDown )
            {
                switch ( CurrentMappingType )
                {
                    case KeyBindMappingType.Keyboard:
                    case KeyBindMappingType.KeyboardModifier1:
                    case KeyBindMappingType.KeyboardModifier2:
                        // Unity numbers the keyboard codes below Mouse0, so this range covers
                        // every keyboard code. The first code found down in enum order wins, and
                        // return then ends CheckKeys.
                        for ( KeyCode i = KeyCode.None; i < KeyCode.Mouse0; i++ )
                        {
                            if ( Input.GetKeyDown( i ) )
                            {
                                // Any keyboard code can land in a modifier slot, not just those in
                                // KeyboardModifierKeys. A modifier captured as A, for example,
                                // makes A a required held key.
                                switch ( CurrentMappingType )
                                {
                                    case KeyBindMappingType.Keyboard:
                                        CurrentMapping.KeyboardKey = i;
                                        break;
                                    case KeyBindMappingType.KeyboardModifier1:
                                        CurrentMapping.KeyboardModifierKey1 = i;
                                        break;
                                    case KeyBindMappingType.KeyboardModifier2:
                                        CurrentMapping.KeyboardModifierKey2 = i;
                                        break;
                                }
                                // Ends CheckKeys right after the first captured code.
                                // CurrentMapping stays set, so a later press would overwrite the
                                // same slot.
                                return;
                            }
                        }
                        // Reached when the press was from another device, such as a mouse click
                        // while capturing a keyboard slot. The binding is left unchanged and
                        // capture continues.
                        break;
                    case KeyBindMappingType.Mouse:
                        // Scans Mouse0 up to JoystickButton0, exclusive, which is Mouse0 through
                        // Mouse6, matching MouseKeys.
                        for ( KeyCode i = KeyCode.Mouse0; i < KeyCode.JoystickButton0; i++ )
                        {
                            if ( Input.GetKeyDown( i ) )
                            {
                                CurrentMapping.MouseKey = i;
                                return;
                            }
                        }
                        break;
                    case KeyBindMappingType.Joystick:
                        // Scans from JoystickButton0 through InputHandling.KeyCode_MAX_VALUE
                        // inclusive. Any button in that span can be captured, not only those
                        // listed in JoystickKeys.
                        for ( KeyCode i = KeyCode.JoystickButton0; i <= InputHandling.KeyCode_MAX_VALUE; i++ )
                        {
                            if ( Input.GetKeyDown( i ) )
                            {
                                CurrentMapping.JoystickKey = i;
                                return;
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the enum member name as a boxed string, for example KeyCode.Keypad8 becomes
    /// "Keypad8". A value with no named member comes back as its number in text.
    /// </summary>
    public static object GetKeyCodeText( KeyCode keyCode )
    {
        return keyCode.ToString();
    }
}
