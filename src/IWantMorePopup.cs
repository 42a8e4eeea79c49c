/*
 * Shows a modal main-menu popup with a centred logo, one scrollable text block and two buttons,
 * and rebuilds all of it on every Show call. Both buttons hide the popup and bring back MainMenu,
 * and one also opens Startup.VendorURL. The buttons are laid out centred at y CONTENT_HEIGHT once
 * both exist.
 */
using UnityEngine;

public class IWantMorePopup : AbstractZenmevelWindow {
    private const int WINDOW_LEFT_INDENT = 10;
    private const int WINDOW_RIGHT_INDENT = 50;

    private IWantMorePopup() {
        CountsAsMainMenuWindow = true;
        IsPopupAndShouldPreventOtherInput = true;
        CanBeAutoClosed = false; //we want to be explicit about these
    }
    public static IWantMorePopup Instance = new IWantMorePopup();

    const int BUTTON_PADDING = 10;
    const int CONTENT_HEIGHT = 460;

    protected override void SubclassInit()
    {
        SetSize(730, 530);
        IsCenteredDarkness = true;
        this.CenteringOffsetX = 30; //buttons at bottom are crammed to the right indeed
    }

    public void Show()
    {
        ClearAndResetWindowContent();

        int contentWidth = 700;
        // The scroll area starts 5 pixels down and ends BUTTON_PADDING above the button row,
        // making it 460 - (5 + 10) = 445 pixels tall.
        BeginVerticallyScrollableArea(0, 5, 
            contentWidth, CONTENT_HEIGHT - (5 + BUTTON_PADDING), 2000);

        float nextY = 8;
        // The logo is an empty label given a texture; its 532 width centred in 700 gives x = 84,
        // and nextY moves to its bottom with no padding.
        ZenmevelLabel logoImage = AddLabel(532, 205, string.Empty);
        logoImage.childBounds.x = (contentWidth - logoImage.childBounds.width) / 2;
        logoImage.childBounds.y = nextY;
        logoImage.SetTexture(Game.Instance.LoadImage("Logos/IWantMore", true).Texture);
        nextY = logoImage.childBounds.yMax;

        AddSizedLabelForScrollArea(Language.CurrentWebDemo.GetValue("IWantMoreB"), FontType.BlackSemiSmall, contentWidth, ref nextY);
        
        EndVerticallyScrollableArea();
        // The plane height comes from nextY after the area is closed, so it fits the logo plus the
        // text.
        AmendVerticallyScrollableAreaHeightOfInternalPlane(Mathf.RoundToInt(nextY));

        //add the actual buttons
        AddFreestandingButton(Language.CurrentWebDemo.GetValue("WebDemo_BuyNow"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange,
            delegate
            {
                this.IsVisible = false;
                MainMenu.Instance.IsVisible = true;
                // The popup is hidden and the main menu shown before Application.OpenURL hands the
                // URL to the system.
                Application.OpenURL(Startup.VendorURL);
            });
        AddFreestandingButton(Language.CurrentWebDemo.GetValue("WebDemo_MaybeLater"), GameDisplay.STYLE_FREESTANDING_LARGE_BUTTON, ColorMath.FreeButtonOrange, 
            delegate
            {
                this.IsVisible = false;
                MainMenu.Instance.IsVisible = true;
            });
        float freeButtonTotalWidth = 0;
        foreach (ZenmevelButton button in this.freestandingButtons)
        {
            if (freeButtonTotalWidth > 0)
                freeButtonTotalWidth += BUTTON_PADDING;
            freeButtonTotalWidth += button.childBounds.width;
        }
        float freeButtonY = CONTENT_HEIGHT;
        // The row width, including the gaps, is centred in the window width minus
        // CenteringOffsetX, so two 200-wide buttons in a 730-wide window start at x 145.
        float freeButtonX = (Bounds.width - CenteringOffsetX - freeButtonTotalWidth) / 2;
        foreach (ZenmevelButton button in this.freestandingButtons)
        {
            button.childBounds.x = freeButtonX;
            freeButtonX += button.childBounds.width + BUTTON_PADDING;
            button.childBounds.y = freeButtonY;
        }

        this.IsVisible = true;
    }

    /// <summary>
    /// Wraps the text to the area width minus 40, centres the label, places it at nextY and
    /// advances nextY by its height plus BUTTON_PADDING.
    /// </summary>
    private ZenmevelLabel AddSizedLabelForScrollArea(string Text, FontType FType, int ScrollAreaWidth, ref float nextY)
    {
        ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureTextViaRenderer(Text, FType, ScrollAreaWidth - 40);
        ZenmevelLabel label = AddLabel(size.Width, size.Height, Text, FType);
        label.childBounds.x = (ScrollAreaWidth - label.childBounds.width) / 2;
        label.childBounds.y = nextY;
        nextY = label.childBounds.yMax + BUTTON_PADDING;
        return label;
    }
}
