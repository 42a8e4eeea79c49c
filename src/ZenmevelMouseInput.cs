/*
 * Tracks the mouse position from Unity GUI events and passes each change on to the input handler
 * and to every game board as a board-space point. It also keeps a flag telling whether the cursor
 * is over a shown GUI window. Update and ForGUI_GetClickType read Event.current, so they must run
 * while a GUI event is being processed.
 */
using UnityEngine;

public class ZenmevelMouseInput {
    public bool InsideGUIWindow;
    public bool PreviousUpdateWasInsideGUIWindow;

    public bool LeftBeingHeldDown;
    public bool RightBeingHeldDown;
    public bool MiddleBeingHeldDown;

    public ZenmevelPoint ScreenPoint = ZenmevelPoint.Create(0, 0);

    public static readonly ZenmevelMouseInput NonGUIInstance = new ZenmevelMouseInput();

    /// <summary>
    /// Private, so NonGUIInstance is the only instance.
    /// </summary>
    private ZenmevelMouseInput() {

    }

    public bool Update() {
        // A rounded position of exactly (0, 0) is treated as no reading and leaves all state
        // unchanged.
        if (Mathf.RoundToInt(Event.current.mousePosition.x) == 0 && Mathf.RoundToInt(Event.current.mousePosition.y) == 0) {
            return false;
        }

        int newX = Mathf.RoundToInt(Event.current.mousePosition.x);
        int newY = Mathf.RoundToInt(Event.current.mousePosition.y);
        // Returning early when the point has not moved means the boards and the window flag are
        // recomputed only on actual movement.
        if (newX == ScreenPoint.X && newY == ScreenPoint.Y) {
            return false;
        }

        ScreenPoint.X = newX;
        ScreenPoint.Y = newY;
        InputHandling.Instance.CursorZenmevelPointFullRaw = ScreenPoint;
        // The offset point subtracts the display's effective left and top, and each board converts
        // that offset point, not the full one, into its own coordinates.
        InputHandling.Instance.CursorZenmevelPointOffsetRaw = ZenmevelPoint.Create(InputHandling.Instance.CursorZenmevelPointFullRaw.X - GameDisplay.Instance.EffectiveLeft, InputHandling.Instance.CursorZenmevelPointFullRaw.Y - GameDisplay.Instance.EffectiveTop);
        foreach (GameBoard Board in Game.Instance.GameBoards) {
            Board.MouseCursorZenmevelPointSim = Board.ConvertRawZenmevelPointToSimZenmevelPoint(InputHandling.Instance.CursorZenmevelPointOffsetRaw);
        }

        // Saved before the new test, so it holds the flag from the last update in which the cursor
        // moved.
        PreviousUpdateWasInsideGUIWindow = InsideGUIWindow;
        if (ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow(ScreenPoint)) {
            InsideGUIWindow = true;
        } else {
            InsideGUIWindow = false;
        }

        return true;
    }

    public override string ToString() {
        string Text = "LeftBeingHeldDown: " + this.LeftBeingHeldDown + "\n";
        Text += "RightBeingHeldDown: " + this.RightBeingHeldDown + "\n";
        Text += "MiddleBeingHeldDown: " + this.MiddleBeingHeldDown + "\n";
        Text += "ScreenPoint: " + this.ScreenPoint + "\n";
        Text += "ScreenPoint: " + this.ScreenPoint + "\n";
        return Text;
    }

    /// <summary>
    /// When the LeftClickActsAsRightClick bind is active, buttons 0 and 1 swap meanings. Button 2
    /// is always Middle and any other button is Unrecognized.
    /// </summary>
    public ClickType ForGUI_GetClickType() {
        if (InputHandling.Instance.ActiveKeyBinds[(int)KeyBind.LeftClickActsAsRightClick_UKB1]) {
            Debug.Log("a");
            switch (Event.current.button) {
                case 0:
                    return ClickType.Right;
                case 1:
                    return ClickType.Left;
                case 2:
                    return ClickType.Middle;
                default:
                    return ClickType.Unrecognized;
            }
        } else {
            switch (Event.current.button) {
                case 0:
                    return ClickType.Left;
                case 1:
                    return ClickType.Right;
                case 2:
                    return ClickType.Middle;
                default:
                    return ClickType.Unrecognized;
            }
        }
    }
}
