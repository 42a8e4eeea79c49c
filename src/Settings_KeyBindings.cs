/*
 * Singleton settings window that edits the keyboard key, both modifier keys and mouse key for
 * every KeyBind from Escape through the last member before Length. SubclassInit builds one row per
 * binding with a localized label, an optional tooltip and four dropdowns, and stores the dropdowns
 * in a two-dimensional array indexed by [kb - 1, column]. SubclassPreShow copies the current
 * bindings into those dropdowns, so it relies on SubclassInit having filled the array first. Save
 * writes every row back through ReassignBinding and returns to SettingsMenu. Reset replaces the
 * bindings with the defaults once the user confirms.
 */
using System;

using ZenmevelDataLayer;
using UnityEngine;

public class Settings_KeyBindings : AbstractZenmevelWindow
{
    /// <summary>
    /// The constructor is private, so this static field is the only instance.
    /// </summary>
    public static Settings_KeyBindings Instance = new Settings_KeyBindings();

    private Settings_KeyBindings()
    {
    }

    /// <summary>
    /// Each width is used both by the header label and by that column's dropdown in every row,
    /// which keeps the columns lined up.
    /// </summary>
    public const int Function_Width = 330;
    public const int KeyboardKey_Width = 105;
    public const int KeyboardMod1_Width = 105;
    public const int KeyboardMod2_Width = 105;
    public const int MouseKey_Width = 90;
    public const int JoystickKey_Width = 130;

    /// <summary>
    /// Column index for the second dimension of keyBindingSelects; Length is 4, the number of
    /// columns.
    /// </summary>
    private enum KeyBindingPart
    {
        KEYBOARD_KEY,
        KEYBOARD_MODIFIER_1,
        KEYBOARD_MODIFIER_2,
        MOUSE_KEY,

        Length
    }

    /// <summary>
    /// Null until SubclassInit runs. Row kb - 1 holds binding kb because None has no row, so Escape
    /// is row 0 and TertiaryMakeSpeedUpBlocksUltraFast (54) is row 53.
    /// </summary>
    private ZenmevelSingleSelectDropdown<KeyCode>[,] keyBindingSelects = null;

    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue("Settings_KeyBindingsH");
        SetBounds(new Rect(0, 0, 790, 550));

        BeginRow();
        this.AddLabel(Function_Width, 26, Language.Current.GetValue("Function"));
        this.AddLabel(KeyboardKey_Width, 26, Language.Current.GetValue("KeyboardKey"));
        this.AddLabel(KeyboardMod1_Width, 26, Language.Current.GetValue("KeyboardMod1"));
        this.AddLabel(KeyboardMod2_Width, 26, Language.Current.GetValue("KeyboardMod2"));
        this.AddLabel(MouseKey_Width, 26, Language.Current.GetValue("MouseKey"));
        EndRow();

        // With KeyBind.Length at 55, this gives 54 rows by 4 columns.
        this.keyBindingSelects = new ZenmevelSingleSelectDropdown<KeyCode>[(int)KeyBind.Length - 1, (int)KeyBindingPart.Length];

        int entryHeight = 26;
        // Each 26-pixel entry gets 4 pixels of spacing, so rowHeight is 30.
        int rowHeight = entryHeight + 4;
        int dropdownHeight = 26;

        // The visible area is 410 pixels tall and starts 26 pixels down, below the header row; the
        // scrollable content is 56 × 30 = 1680 pixels tall.
        this.BeginVerticallyScrollableArea(0, 26, 786, 410, 56 * rowHeight);
        {
            ZenmevelLabel functionName;
            for (KeyBind kb = KeyBind.Escape; kb < KeyBind.Length; kb++)
            {
                BeginRow();

                // The localization key is "KB_" plus the enum member name, so the label text
                // depends on KeyBind's names.
                functionName = this.AddLabel(Function_Width, entryHeight, Language.Current.GetValue("KB_" + kb.ToString()));

                // The key is declared inside the loop, so each mouseover closure keeps its own
                // binding's key. A line is added only when the language has that key, so a binding
                // without a tooltip entry shows none.
                string tooltipLocaString = "KB_" + kb.ToString() + "_ToolTip";
                functionName.SetMouseoverDelegate(delegate()
                {
                    if (Language.Current.Contains(tooltipLocaString))
                        ZenmevelGUIManager.Instance.AddToolTipLine(Language.Current.GetValue(tooltipLocaString));
                });

                // Only the keyboard key column gets a text delegate, GetKeyCodeText; the other
                // three columns pass null.
                this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.KEYBOARD_KEY] = this.AddSingleSelect<KeyCode>(
                        KeyboardKey_Width, dropdownHeight, InputBindings.KeyboardKeys, null, InputBindings.GetKeyCodeText);
                this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.KEYBOARD_MODIFIER_1] = this.AddSingleSelect<KeyCode>(
                        KeyboardMod1_Width, dropdownHeight, InputBindings.KeyboardModifierKeys, null, null);
                this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.KEYBOARD_MODIFIER_2] = this.AddSingleSelect<KeyCode>(
                        KeyboardMod2_Width, dropdownHeight, InputBindings.KeyboardModifierKeys, null, null);
                this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.MOUSE_KEY] = this.AddSingleSelect<KeyCode>(
                        MouseKey_Width, dropdownHeight, InputBindings.MouseKeys, null, null);

                EndRow();
            }
        }
        this.EndVerticallyScrollableArea();

        // On confirmation this replaces the live bindings object straight away, without reading
        // the dropdowns, and then calls PreShow.
        AddButton(200, 26, Language.Current.GetValue("Settings_KeyBindings_ResetToDefaults"),
            delegate()
            {
                ConfirmPopup.Instance.Show(Language.Current.GetValue("Confirm_ResetKeyBindingsToDefault"),
                        delegate()
                        {
                            Game.Instance.GameSettings.Bindings = InputBindings.CreateDefaultInputBindings();
                            PreShow();
                        },
                        null
                        );
            }
            );

        this.BeginRow();

        // Back leaves without writing any selection. The flag is set before ShowWindow, so it is
        // already in place when SettingsMenu is shown.
        AddButton(70, 26, Language.Current.GetValue("Back"),
            delegate()
            {
                ZenmevelGUIManager.Instance.HideAllWindows();
                SettingsMenu.Instance.DoNotReinitializeOnNextPreShow = true;
                ZenmevelGUIManager.Instance.ShowWindow(SettingsMenu.Instance);
            }
            );

        AddButton(70, 26, Language.Current.GetValue("Save"),
            delegate()
            {
                // Every row is written back, changed or not, and KeyCode.None is always passed as
                // the last argument.
                for (KeyBind kb = KeyBind.Escape; kb < KeyBind.Length; kb++)
                {
                    KeyCode kbind = this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.KEYBOARD_KEY].GetSelectedItem();
                    KeyCode kbind1 = this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.KEYBOARD_MODIFIER_1].GetSelectedItem();
                    KeyCode kbind2 = this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.KEYBOARD_MODIFIER_2].GetSelectedItem();
                    KeyCode mbind = this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.MOUSE_KEY].GetSelectedItem();

                    Game.Instance.GameSettings.Bindings.ReassignBinding(kb, kbind, kbind1, kbind2, mbind, KeyCode.None);
                }

                ZenmevelGUIManager.Instance.HideAllWindows();
                SettingsMenu.Instance.DoNotReinitializeOnNextPreShow = true;
                ZenmevelGUIManager.Instance.ShowWindow(SettingsMenu.Instance);
            }
            );

        this.EndRow();

        CenterWindow();
    }

    protected override void SubclassPreShow()
    {
        for (KeyBind kb = KeyBind.Escape; kb < KeyBind.Length; kb++)
        {
            // Reads each binding by key, so Bindings needs an entry for every KeyBind from Escape
            // to the last one.
            InputBindings.InputKeyBinding ikb = Game.Instance.GameSettings.Bindings.Bindings[kb];

            this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.KEYBOARD_KEY].SetSelectedItem(ikb.KeyboardKey);
            this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.KEYBOARD_MODIFIER_1].SetSelectedItem(ikb.KeyboardModifierKey1);
            this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.KEYBOARD_MODIFIER_2].SetSelectedItem(ikb.KeyboardModifierKey2);
            this.keyBindingSelects[(int)kb - 1, (int)KeyBindingPart.MOUSE_KEY].SetSelectedItem(ikb.MouseKey);
        }
    }
}
