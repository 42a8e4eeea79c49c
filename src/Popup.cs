/// <summary>
/// Modal message window reached through its single Instance: the constructor marks it as a popup
/// that blocks other input, and OK hides it. Set Content before showing it. Each show then sizes
/// the label to that text, places OK below the label and centres the window.
/// </summary>
public class Popup : AbstractZenmevelWindow
{
  #region Singleton

  public static Popup Instance = new Popup();
  private Popup()
    : base()
  {
    IsPopupAndShouldPreventOtherInput = true;
    IsPaletteStyleWindow = true;
    CountsAsMainMenuWindow = false;
    IsInterruptWindow = true;
    IsCenteredDarkness = true;
  }

  #endregion
  #region Fields

  public string Content = "";
  private ZenmevelLabel label;
  private ZenmevelButton btnOK;

  #endregion
  #region Methods
  protected override void SubclassInit()
  {
    this.label = this.AddLabel( 20, 20, Content );
    this.label.childBounds.y = 40;
    this.btnOK = this.AddButton( 100, 26, Language.Current.GetValue( "OK" ), () =>
    {
      Instance.IsVisible = false;
    } );

    this.SetFromControls();
    this.CenterWindow();
  }

  protected override void SubclassPreShow()
  {
    // Content is measured at a width of 450 to size the label. OK goes 10 units below the label
    // and is centred using the Bounds width that exists once SetFromControls has run.
    ZenmevelSize sz = GameDisplay.Instance.renderer.MeasureGUIText( this.Content, 450, FontType.LightNormal, 1 );
    this.label.childBounds.width = sz.Width;
    this.label.childBounds.height = sz.Height;
    this.label.SetText( this.Content, FontType.LightNormal );

    btnOK.childBounds.y = this.label.childBounds.yMax + 10;
    btnOK.childBounds.x = this.label.childBounds.x;

    this.SetFromControls();

    this.btnOK.childBounds.x = (this.Bounds.width - this.btnOK.childBounds.width) / 2;

    this.CenterWindow();
  }

  #endregion
}
