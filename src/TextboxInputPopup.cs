/*
 * Singleton popup that shows a message, a text box, and Cancel and OK buttons. Show stores the
 * message and callbacks, seeds the text and gives focus. OK passes the text to the submit callback
 * and closes only when that callback returns true or no callback is set. Cancel runs its callback
 * and always closes. SubclassPreShow sizes the message to at most 450 pixels wide, stacks the
 * textbox and buttons under it, and centers them once the window width is known.
 */
using ZenmevelDataLayer;
using UnityEngine;

public class TextboxInputPopup : AbstractZenmevelWindow
{
    /// <summary>
    /// Message text that Show sets before PreShow measures it.
    /// </summary>
    public string Content = string.Empty;

    private ZenmevelLabel label = null;
    private ZenmevelTextbox txtInput = null;
    private ZenmevelButton btnConfirm = null;
    private ZenmevelButton btnCancel = null;

    /// <summary>
    /// Replaced on each Show that opens the popup; they stay set after it closes.
    /// </summary>
    private ZenmevelProcessStringInputDelegate InputSubmittedDelegate = null;
    private ZenmevelButtonClickDelegate CancelClickedDelegate = null;

    public static TextboxInputPopup Instance = new TextboxInputPopup();

    private TextboxInputPopup()
    {
        this.IsPaletteStyleWindow = true;
        this.CountsAsMainMenuWindow = false;
    }

    protected override void SubclassInit()
    {
        // The 20 × 20 size is replaced in SubclassPreShow by the measured size of Content.
        this.label = AddLabel(20, 20, this.Content);
        this.IsAlwaysOnTop = true;
        this.CanBeAutoClosed = false;

        this.txtInput = AddTextbox(300, 26, string.Empty);

        this.BeginRow();
 
        btnCancel = AddButton(200, 26, Language.Current.GetValue("Cancel"),
                              TextboxInputPopup_Cancel
                              );

        this.btnConfirm = this.AddButton(200, 26, Language.Current.GetValue("OK"),
                                          TextboxInputPopup_OK
                                          );

        this.EndRow();

        SetFromControls();
        CenterWindow();
    }

    public void TextboxInputPopup_Cancel()
    {
        if (CancelClickedDelegate != null)
            CancelClickedDelegate();

        this.IsVisible = false;
    }

    /// <summary>
    /// A false result keeps the popup open, so the caller can reject the input and let the user
    /// edit it.
    /// </summary>
    public void TextboxInputPopup_OK()
    {
        if (this.InputSubmittedDelegate != null)
        {
            if (this.InputSubmittedDelegate(this.txtInput.GetText()))
            {
                this.IsVisible = false;
            }
        }
        else
        {
            this.IsVisible = false;
        }
    }

    protected override void SubclassPreShow()
    {
        ZenmevelSize textSize = GameDisplay.Instance.renderer.MeasureGUIText(this.Content, 450, FontType.LightNormal, 1);
        this.label.childBounds.width = textSize.Width;
        this.label.childBounds.height = textSize.Height;
        this.label.SetText(this.Content, FontType.LightNormal);

        // Stacks the controls vertically with a 10-pixel gap: textbox under the label, then both
        // buttons under the textbox.
        this.txtInput.childBounds.y = this.label.childBounds.yMax + 10;
        this.txtInput.childBounds.x = this.label.childBounds.x;

        this.btnCancel.childBounds.y = this.txtInput.childBounds.yMax + 10;
        this.btnConfirm.childBounds.y = this.txtInput.childBounds.yMax + 10;

        SetFromControls();

        // Horizontal centering waits until SetFromControls has set Bounds.width. For example, a
        // width of 500 with two 200-pixel buttons puts Cancel at (500 - 200 - 200 - 10) / 2 = 45
        // and OK at 255.
        this.txtInput.childBounds.x = (this.Bounds.width - this.txtInput.childBounds.width) / 2;

        this.btnCancel.childBounds.x = (this.Bounds.width - this.btnConfirm.childBounds.width - this.btnCancel.childBounds.width - 10) / 2;
        this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 10;

        CenterWindow();
    }

    public void Show(string Content, string StartingText, ZenmevelProcessStringInputDelegate InputSubmittedDelegate, ZenmevelButtonClickDelegate CancelDelegate)
    {
        // While the popup is visible, a second call changes nothing, so the first caller's message
        // and callbacks remain.
        if (!this.IsVisible)
        {
            this.Content = Content;
            if (!this.HasInitialized)
            {
                PreShow();
            }

            this.IsVisible = true;

            txtInput.SetText(StartingText);
            txtInput.SetFocus();

            this.InputSubmittedDelegate = InputSubmittedDelegate;
            this.CancelClickedDelegate = CancelDelegate;

            this.txtInput.SetFocus();
            this.SetFocus();
        }
    }
}
