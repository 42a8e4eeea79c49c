/*
 * Provides a single modal OK/Cancel prompt. Show records which other windows are visible, stores
 * the message and the two callbacks, sets the button captions and makes the window visible.
 * SubclassPreShow sizes the label to the message, wrapped at 450 units, stacks the confirm and
 * cancel buttons beneath it, fits the window to its controls and centers the buttons and the
 * window. Each button handler runs its callback, if one is set, and then hides the popup; both
 * ignore clicks while it is hidden.
 */
using System.Collections.Generic;

public class ConfirmPopup : AbstractZenmevelWindow
{
    public static ConfirmPopup Instance = new ConfirmPopup();

    public string Content = string.Empty;

    private ZenmevelLabel label;
    private ZenmevelButton btnConfirm, btnCancel;

    /// <summary>
    /// Refilled on each Show with the other windows that are visible at that moment.
    /// </summary>
    private readonly List<AbstractZenmevelWindow> windowsVisibleOnLastShow = new List<AbstractZenmevelWindow>();
    /// <summary>
    /// Replaced on each Show. Either may be null, in which case the click only hides the popup.
    /// </summary>
    private ZenmevelButtonClickDelegate ConfirmClickedDelegate, CancelClickedDelegate;
    
    private ConfirmPopup()
    {
        IsPopupAndShouldPreventOtherInput = true;
        IsPaletteStyleWindow = true;
        CountsAsMainMenuWindow = false;
        IsInterruptWindow = true;
        IsCenteredDarkness = true;
    }

    protected override void SubclassInit()
    {
        // Starts as a 20x20 label and two 200x26 buttons. SubclassPreShow resizes and repositions
        // them.
        this.label = this.AddLabel(20, 20, this.Content);
        this.btnConfirm = this.AddButton(200, 26, Language.Current.GetValue("OK"), this.HandleConfirmClick);
        this.btnCancel = this.AddButton(200, 26, Language.Current.GetValue("Cancel"), this.HandleCancelClick);
        this.SetFromControls();
        this.CenterWindow();
    }
    protected override void SubclassPreShow()
    {
        ZenmevelSize contentSize = GameDisplay.Instance.renderer.MeasureGUIText(this.Content, 450, FontType.LightNormal, 1);
        this.label.childBounds.width = contentSize.Width;
        this.label.childBounds.height = contentSize.Height;

        this.label.SetText(this.Content, FontType.LightNormal);

        // The buttons are stacked first so SetFromControls can size the window to hold them, then
        // re-centered against the new width. For example, a 400-wide window and 200-wide buttons
        // give x = 100.
        this.btnConfirm.childBounds.y = this.label.childBounds.yMax + 10;
        this.btnConfirm.childBounds.x = this.label.childBounds.x;
        this.btnCancel.childBounds.y = this.btnConfirm.childBounds.yMax + 10;
        this.btnCancel.childBounds.x = this.btnConfirm.childBounds.x;
        this.SetFromControls();

        this.btnConfirm.childBounds.x = (this.Bounds.width - this.btnConfirm.childBounds.width)/2;
        this.btnCancel.childBounds.x = (this.Bounds.width - this.btnCancel.childBounds.width)/2;
        this.CenterWindow();
    }

    public void Show(string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate)
    {
        this.Show(Content, ConfirmClickedDelegate, CancelClickedDelegate, null, null);
    }

    private void Show(string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate, string CustomConfirmButtonContent, string CustomCancelButtonContent) {
        // A second Show while the popup is visible is ignored, so the first prompt's message and
        // callbacks stay in place.
        if (IsVisible)
            return;
        // Runs PreShow on first use, before the buttons are used below.
        if (!HasInitialized) 
            PreShow();

        windowsVisibleOnLastShow.Clear();
        foreach (AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows)
        {
            if (window.IsVisible && window != this)
            {
                windowsVisibleOnLastShow.Add(window);
            }
        }
        this.Content = Content;
        this.ConfirmClickedDelegate = ConfirmClickedDelegate;
        this.CancelClickedDelegate = CancelClickedDelegate;
        // Null custom captions fall back to the localized OK and Cancel. The public overload
        // always passes null.
        if (CustomConfirmButtonContent == null)
            this.btnConfirm.SetText(Language.Current.GetValue("OK"));
        else
            this.btnConfirm.SetText(CustomConfirmButtonContent);
        if (CustomCancelButtonContent == null)
            this.btnCancel.SetText(Language.Current.GetValue("Cancel"));
        else
            this.btnCancel.SetText(CustomCancelButtonContent);
        this.IsVisible = true;
    }

    public void HandleConfirmClick()
    {
        if (!IsVisible) 
            return;
        // The callback runs before the popup hides, so it still sees the popup as visible. If the
        // callback throws, IsVisible is not cleared.
        if (this.ConfirmClickedDelegate != null)
            this.ConfirmClickedDelegate.Invoke();

        IsVisible = false;
    }

    public void HandleCancelClick() {
        if (!IsVisible) 
            return;
        if (this.CancelClickedDelegate != null)
            this.CancelClickedDelegate.Invoke();

        IsVisible = false;
    }
}
