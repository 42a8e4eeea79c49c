/*
 * Turns bound keys and mouse events into actions on game boards: emitting blocks, marking blocks,
 * moving two keyboard cursors, and aiming blocks by dragging. Per frame, CheckInput brackets
 * Bindings.CheckKeys with a reset and a read of the per-cursor hint-colour flags.
 * CheckMouseInputFromGUI feeds MouseMove, MouseDown and MouseUp from Unity's current GUI event.
 * AssignInputsToBoards must run first to pick BoardMouse, BoardSecondaryKeyboard and
 * BoardTertiaryKeyboard; most handlers do nothing while their board is null. Shared state: the
 * static lastBlocksMarked slots, the per-bind repeat schedule in nextAllowedCycle, and the
 * smart-drag list plus direction histories that MouseMove keeps across calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputHandling
{
	public const KeyCode KeyCode_MAX_VALUE = KeyCode.Joystick3Button19;

	/// <summary>
	/// Indexed by (int)KeyBind. LogKeyDown sets entries and ClearKeyDowns or a focus regain resets
	/// them. MoveSecondaryCursor and MoveTertiaryCursor read the drag and reverse-drag entries to
	/// decide whether a cursor step also aims a block.
	/// </summary>
	public bool[] ActiveKeyBinds = new bool[(int)KeyBind.Length];

	/// <summary>
	/// Emptied together with the key arrays when focus is regained.
	/// </summary>
	public List<KeyBind> KeyBindsActivatedByGUIAliasLastFrame = new List<KeyBind>();

	/// <summary>
	/// Cleared by both ClearKeyDowns and ClearAllInputDueToHavingRecentlyRegainedFocus.
	/// </summary>
	public bool[] ActiveKeyboardKeyCodes = new bool[410];

	public bool DraggingItems;

	public bool CanDoFullInputCheck;

	public ZenmevelPoint DragBeginZenmevelPoint = ZenmevelPoint.Create(0, 0);

	/// <summary>
	/// MouseDown tests this point against shown GUI windows, so a press over a window never reaches
	/// the board.
	/// </summary>
	public ZenmevelPoint CursorZenmevelPointFullRaw;

	public ZenmevelPoint CursorZenmevelPointOffsetRaw;

	public const int MOUSE_BUTTON_LEFT = 0;

	public const int MOUSE_BUTTON_RIGHT = 1;

	public const int MOUSE_BUTTON_MIDDLE = 2;

	/// <summary>
	/// Board that receives mouse drags and clicks. While it is null, MouseDown, MouseMove and the
	/// mouse-mark binding do nothing.
	/// </summary>
	public GameBoard BoardMouse;

	/// <summary>
	/// Board driven by the secondary keyboard cursor. With two local players it can differ from
	/// BoardMouse; otherwise all three board fields point at the current board.
	/// </summary>
	public GameBoard BoardSecondaryKeyboard;

	/// <summary>
	/// With two local players this is set to BoardMouse, so the tertiary cursor shares the mouse
	/// player's board.
	/// </summary>
	public GameBoard BoardTertiaryKeyboard;

	public string LevelFileNameForLevelPreviewTooltip;

	/// <summary>
	/// Static, so the slots are shared across boards: slot i holds the block that last got mark i.
	/// The go-back-to-mark methods check the block's Board, so a slot filled on another board is
	/// ignored.
	/// </summary>
	private static Block[] lastBlocksMarked = new Block[Configuration.DistinctMarkCount];

	/// <summary>
	/// Set by TrySetHintColorForSecondaryCursor and reset at the start of each CheckInput. Once
	/// set, block aiming through this cursor only affects blocks whose colour equals the board's
	/// hint colour.
	/// </summary>
	private bool SecondaryCursorTriedToSetHintColorThisFrame;

	private bool TertiaryCursorTriedToSetHintColorThisFrame;

	/// <summary>
	/// Grid cell under the mouse from the last MouseMove that saw the pointer move; -1 until then.
	/// It comes from an unconstrained conversion, so it can lie off the board. Keyboard binds use
	/// it when they act on the mouse's board while their own cursor is idle.
	/// </summary>
	private int LastMouseMove_NonSim_BoardColumnIndex = -1;

	private int LastMouseMove_NonSim_BoardRowIndex = -1;

	/// <summary>
	/// Smart-drag record of blocks re-aimed in the current drag, in order, so the last element is
	/// the most recently changed. MouseDown seeds it with the pressed block. MouseMove clears it,
	/// and releases the quasi-locks, once the drag has ended.
	/// </summary>
	private readonly List<Block> CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections = new List<Block>();

	/// <summary>
	/// One of four per-direction histories of drag distance. Index 0 is the current board cycle and
	/// index k is k cycles earlier. Length is CyclesToRetainHistoricalVectorMagnitudes.
	/// </summary>
	private int[] CheckMouseMove_HistoricalVectorMagnitudes_Left;

	private int[] CheckMouseMove_HistoricalVectorMagnitudes_Right;

	private int[] CheckMouseMove_HistoricalVectorMagnitudes_Up;

	private int[] CheckMouseMove_HistoricalVectorMagnitudes_Down;

	/// <summary>
	/// -1 never equals a configured length, so the first history-based MouseMove allocates the
	/// arrays. Any later change of the setting reallocates them, which also drops the old history.
	/// </summary>
	private int CheckMouseMove_LastCyclesToRetainHistoricalVectorMagnitudes = -1;

	/// <summary>
	/// Starts at -1, so the first history update sees GameCycle + 1 elapsed cycles.
	/// </summary>
	private int CheckMouseMove_LastBoardMouseCycle = -1;

	/// <summary>
	/// Measured in whole in-game seconds: a cursor counts as active for 20 seconds after its last
	/// recorded activity.
	/// </summary>
	private const int SECONDARY_CURSOR_TIME_TO_DRAW_AFTER_LAST_ACTIVITY = 20;

	/// <summary>
	/// Starts far in the past so cursors begin inactive. At 0 seconds, 0 - (-1000) = 1000, which is
	/// not below 20.
	/// </summary>
	private int LastGameSecondOfSecondaryCursorActivity = -1000;

	private int LastGameSecondOfTertiaryCursorActivity = -1000;

	/// <summary>
	/// Board cycle at which each held key bind may next repeat. The secondary and tertiary record
	/// methods share this dictionary, but their binds are distinct keys.
	/// </summary>
	private Dictionary<KeyBind, long> nextAllowedCycle = new Dictionary<KeyBind, long>();

	public static InputHandling Instance = new InputHandling();

	public int SecondaryCursorColumn;

	public int SecondaryCursorRow;

	public int TertiaryCursorColumn;

	public int TertiaryCursorRow;

	/// <summary>
	/// Lets PlayBlockDirectionLockedSound play the lock sound once per block rather than on every
	/// attempt against the same locked block.
	/// </summary>
	public Block LastDirectionLockedBlock;

	/// <summary>
	/// True while fewer than 20 in-game seconds have passed since the last activity. Activity at
	/// second 100 leaves the cursor active at 119 and inactive at 120. Keyboard marks and
	/// directions fall back to the mouse cell on a shared board while this is false.
	/// </summary>
	public bool SecondaryCursorIsActive => Game.Instance.TotalInGameSeconds - LastGameSecondOfSecondaryCursorActivity < SECONDARY_CURSOR_TIME_TO_DRAW_AFTER_LAST_ACTIVITY;

	public bool TertiaryCursorIsActive => Game.Instance.TotalInGameSeconds - LastGameSecondOfTertiaryCursorActivity < SECONDARY_CURSOR_TIME_TO_DRAW_AFTER_LAST_ACTIVITY;

	/// <summary>
	/// Per-frame keyboard pass; it does nothing until settings and bindings exist. The hint flags
	/// are cleared before CheckKeys and read after it. A keyboard board's hint colour therefore
	/// survives only if its cursor tried to set one during this pass, or the board has a mouse drag
	/// colour.
	/// </summary>
	public void CheckInput()
	{
		if (Game.Instance.GameSettings != null && Game.Instance.GameSettings.Bindings != null)
		{
			SecondaryCursorTriedToSetHintColorThisFrame = false;
			TertiaryCursorTriedToSetHintColorThisFrame = false;
			Game.Instance.GameSettings.Bindings.CheckKeys();
			// A board that also carries an active mouse drag colour keeps its hint, so a mouse
			// drag's highlight is not wiped by the keyboard pass.
			if (!SecondaryCursorTriedToSetHintColorThisFrame && BoardSecondaryKeyboard != null && BoardSecondaryKeyboard.MouseDraggingColor == null)
			{
				BoardSecondaryKeyboard.HintColor = null;
			}
			if (!TertiaryCursorTriedToSetHintColorThisFrame && BoardTertiaryKeyboard != null && BoardTertiaryKeyboard.MouseDraggingColor == null)
			{
				BoardTertiaryKeyboard.HintColor = null;
			}
		}
	}

	/// <summary>
	/// Unlike ClearKeyDowns, this also empties the GUI-alias list.
	/// </summary>
	public void ClearAllInputDueToHavingRecentlyRegainedFocus()
	{
		for (int i = 0; i < ActiveKeyBinds.Length; i++)
		{
			ActiveKeyBinds[i] = false;
		}
		KeyBindsActivatedByGUIAliasLastFrame.Clear();
		for (int j = 0; j < ActiveKeyboardKeyCodes.Length; j++)
		{
			ActiveKeyboardKeyCodes[j] = false;
		}
	}

	/// <summary>
	/// Runs inside Unity's GUI event handling and reads Event.current. The move and tooltip step
	/// runs whenever the mouse state's Update returns true, even for non-mouse events. Press and
	/// release handling runs only for mouse events.
	/// </summary>
	public void CheckMouseInputFromGUI()
	{
		if (ZenmevelMouseInput.NonGUIInstance.Update())
		{
			if (BoardMouse != null)
			{
				MouseMove();
			}
			if (AdventureMapNodeTooltipDisplay.Instance.IsVisible)
			{
				// The level preview tooltip stays only if LevelFileNameForLevelPreviewTooltip was
				// set since the last update to the file of the level shown. The name is then
				// reset, so it must be set again before every update for the tooltip to stay open.
				if (LevelFileNameForLevelPreviewTooltip == null || AdventureMapNodeTooltipDisplay.Instance.CurrentLevel == null || AdventureMapNodeTooltipDisplay.Instance.CurrentLevel.FileName != LevelFileNameForLevelPreviewTooltip)
				{
					AdventureMapNodeTooltipDisplay.Instance.Hide();
				}
				LevelFileNameForLevelPreviewTooltip = null;
			}
		}
		if (!Event.current.isMouse)
		{
			return;
		}
		if (Event.current.type == EventType.MouseDown)
		{
			// A press outside an open dropdown's window bounds closes the dropdown, whether or not
			// the press then reaches the board.
			if (ZenmevelGUIManager.Instance.ExpandedDropdown != null && ZenmevelGUIManager.Instance.ExpandedDropdownWindowID != -1 && !ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.Contains(ZenmevelMouseInput.NonGUIInstance.ScreenPoint.ToVector2()))
			{
				ZenmevelGUIManager.Instance.CloseExpandedDropdown();
			}
			// A press is forwarded only if the pointer is outside GUI windows both now and at the
			// previous update. Presses of unrecognised buttons are dropped.
			if (!ZenmevelMouseInput.NonGUIInstance.InsideGUIWindow && !ZenmevelMouseInput.NonGUIInstance.PreviousUpdateWasInsideGUIWindow && ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() != ClickType.Unrecognized)
			{
				switch (ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType())
				{
				case ClickType.Left:
					ZenmevelMouseInput.NonGUIInstance.LeftBeingHeldDown = true;
					break;
				case ClickType.Right:
					ZenmevelMouseInput.NonGUIInstance.RightBeingHeldDown = true;
					break;
				case ClickType.Middle:
					ZenmevelMouseInput.NonGUIInstance.MiddleBeingHeldDown = true;
					break;
				}
				// A click count above 1 is passed as a double-click, but MouseDown does not use
				// it.
				MouseDown(ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType(), Event.current.clickCount > 1);
			}
		}
		// Releases skip the GUI-window test. A button let go over a window still clears its held
		// flag and ends the drag through MouseUp.
		if (Event.current.type == EventType.MouseUp && ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType() != ClickType.Unrecognized)
		{
			switch (ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType())
			{
			case ClickType.Left:
				ZenmevelMouseInput.NonGUIInstance.LeftBeingHeldDown = false;
				break;
			case ClickType.Right:
				ZenmevelMouseInput.NonGUIInstance.RightBeingHeldDown = false;
				break;
			case ClickType.Middle:
				ZenmevelMouseInput.NonGUIInstance.MiddleBeingHeldDown = false;
				break;
			}
			MouseUp(ZenmevelMouseInput.NonGUIInstance.ForGUI_GetClickType(), Event.current.clickCount > 1);
		}
	}

	/// <summary>
	/// Resets every bind and key-code flag, but not the GUI-alias list.
	/// </summary>
	public void ClearKeyDowns()
	{
		for (int i = 0; i < (int)KeyBind.Length; i++)
		{
			ActiveKeyBinds[i] = false;
		}
		for (int j = 0; j < ActiveKeyboardKeyCodes.Length; j++)
		{
			ActiveKeyboardKeyCodes[j] = false;
		}
	}

	/// <summary>
	/// Handles a bind while it is held down. With a menu showing, only Control is recorded and
	/// nothing else happens. Cursor moves pass through the repeat delay; drag and set-direction
	/// binds act on every call.
	/// </summary>
	public void LogKeyDown(KeyBind Bind)
	{
		if (Bind == KeyBind.Control)
		{
			ActiveKeyBinds[(int)Bind] = true;
		}
		if (Game.Instance.IsMenuShowing)
		{
			return;
		}
		ActiveKeyBinds[(int)Bind] = true;
		switch (Bind)
		{
		case KeyBind.SecondaryBlockDrag:
		case KeyBind.SecondaryBlockReverseDrag:
			// Drag binds only refresh cursor activity, keeping it visible, and try to take the
			// hint colour. IgnoreDelayCycles means the repeat schedule never blocks them.
			RecordSecondaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: true);
			TrySetHintColorForSecondaryCursor();
			break;
		case KeyBind.SecondaryCursorMoveUp:
			// Held move keys repeat only when RecordSecondaryCursorActivity finds the scheduled
			// cycle reached, so holding a key steps once per KeyboardSpeed cycles.
			if (RecordSecondaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: false))
			{
				MoveSecondaryCursor(KeyboardCursorDirection.UP);
			}
			break;
		case KeyBind.SecondaryCursorMoveDown:
			if (RecordSecondaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: false))
			{
				MoveSecondaryCursor(KeyboardCursorDirection.DOWN);
			}
			break;
		case KeyBind.SecondaryCursorMoveLeft:
			if (RecordSecondaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: false))
			{
				MoveSecondaryCursor(KeyboardCursorDirection.LEFT);
			}
			break;
		case KeyBind.SecondaryCursorMoveRight:
			if (RecordSecondaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: false))
			{
				MoveSecondaryCursor(KeyboardCursorDirection.RIGHT);
			}
			break;
		case KeyBind.SecondarySetDirectionUp:
		case KeyBind.SecondarySetDirectionDown:
		case KeyBind.SecondarySetDirectionLeft:
		case KeyBind.SecondarySetDirectionRight:
			// Aims the block under the cursor or mouse, then takes the hint colour.
			HandleSecondarySetDirectionInput(Bind);
			TrySetHintColorForSecondaryCursor();
			break;
		case KeyBind.TertiaryBlockDrag:
		case KeyBind.TertiaryBlockReverseDrag:
			RecordTertiaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: true);
			TrySetHintColorForTertiaryCursor();
			break;
		case KeyBind.TertiaryCursorMoveUp:
			if (RecordTertiaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: false))
			{
				MoveTertiaryCursor(KeyboardCursorDirection.UP);
			}
			break;
		case KeyBind.TertiaryCursorMoveDown:
			if (RecordTertiaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: false))
			{
				MoveTertiaryCursor(KeyboardCursorDirection.DOWN);
			}
			break;
		case KeyBind.TertiaryCursorMoveLeft:
			if (RecordTertiaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: false))
			{
				MoveTertiaryCursor(KeyboardCursorDirection.LEFT);
			}
			break;
		case KeyBind.TertiaryCursorMoveRight:
			if (RecordTertiaryCursorActivity(Bind, InitialActivation: false, IgnoreDelayCycles: false))
			{
				MoveTertiaryCursor(KeyboardCursorDirection.RIGHT);
			}
			break;
		case KeyBind.TertiarySetDirectionUp:
		case KeyBind.TertiarySetDirectionDown:
		case KeyBind.TertiarySetDirectionLeft:
		case KeyBind.TertiarySetDirectionRight:
			HandleTertiarySetDirectionInput(Bind);
			TrySetHintColorForTertiaryCursor();
			break;
		}
	}

	/// <summary>
	/// Records the attempt even when nothing changes, which keeps the hint alive in CheckInput. A
	/// new hint is taken only when none is set, from the primary block on the cursor cell. A
	/// MatchesAll colour is dropped again, so a wildcard block never restricts aiming.
	/// </summary>
	private void TrySetHintColorForSecondaryCursor()
	{
		SecondaryCursorTriedToSetHintColorThisFrame = true;
		if (BoardSecondaryKeyboard != null && BoardSecondaryKeyboard.HintColor == null)
		{
			Block primaryBlockOnCell = BoardSecondaryKeyboard.GetPrimaryBlockOnCell(SecondaryCursorRow, SecondaryCursorColumn);
			if (primaryBlockOnCell != null)
			{
				BoardSecondaryKeyboard.HintColor = primaryBlockOnCell.BlockColor;
				if (BoardSecondaryKeyboard.HintColor != null && BoardSecondaryKeyboard.HintColor.MatchesAll)
				{
					BoardSecondaryKeyboard.HintColor = null;
				}
			}
		}
	}

	private void TrySetHintColorForTertiaryCursor()
	{
		TertiaryCursorTriedToSetHintColorThisFrame = true;
		if (BoardTertiaryKeyboard != null && BoardTertiaryKeyboard.HintColor == null)
		{
			Block primaryBlockOnCell = BoardTertiaryKeyboard.GetPrimaryBlockOnCell(TertiaryCursorRow, TertiaryCursorColumn);
			if (primaryBlockOnCell != null)
			{
				BoardTertiaryKeyboard.HintColor = primaryBlockOnCell.BlockColor;
				if (BoardTertiaryKeyboard.HintColor != null && BoardTertiaryKeyboard.HintColor.MatchesAll)
				{
					BoardTertiaryKeyboard.HintColor = null;
				}
			}
		}
	}

	public void OnAnyKeyDown()
	{
	}

	/// <summary>
	/// Handles the first press of a bind. Debug and Escape work in any state. Every other bind
	/// needs CanDoFullInputCheck, no menu showing, and a run status of Running or Paused.
	/// </summary>
	public void OnKeyDownFirst(KeyBind Bind)
	{
		switch (Bind)
		{
		case KeyBind.Debug:
			// The Debug key clears any debug text first. Only a press with no text toggles the
			// debug output.
			if (GameDisplay.Instance.DebugText != string.Empty)
			{
				GameDisplay.Instance.DebugText = string.Empty;
			}
			else
			{
				GameDisplay.Instance.DebugOutputOn = !GameDisplay.Instance.DebugOutputOn;
			}
			break;
		case KeyBind.Escape:
			btnMainMenu_MouseDown();
			break;
		}
		if (!CanDoFullInputCheck || Game.Instance.IsMenuShowing || (Game.Instance.RunStatus != RunStatus.Running && Game.Instance.RunStatus != RunStatus.Paused))
		{
			return;
		}
		switch (Bind)
		{
		case KeyBind.DebugMustAuthCyclesIncrement:
			// These cycle binds work only on a current board with the AutoMuteSound setting on or
			// the Puzzle style; otherwise three localized messages are shown.
			if (Game.Instance.CurrentGameBoard != null && (Game.Instance.GameSettings.AutoMuteSound || Game.Instance.CurrentGameBoard.GameStyles.Contains(GameStyle.Puzzle)))
			{
				Game.Instance.CurrentGameBoard.MustAuthorizeCycleCount++;
				// Counts from 0 to 5 and wraps: a press at 5 gives 6, which resets to 0.
				if (Game.Instance.CurrentGameBoard.MustAuthorizeCycleCount > 5)
				{
					Game.Instance.CurrentGameBoard.MustAuthorizeCycleCount = 0;
				}
			}
			else
			{
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeDebugAuthCycles1"));
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeDebugAuthCycles2"));
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeDebugAuthCycles3"));
			}
			break;
		case KeyBind.DebugAuthCycles:
			if (Game.Instance.CurrentGameBoard != null && (Game.Instance.GameSettings.AutoMuteSound || Game.Instance.CurrentGameBoard.GameStyles.Contains(GameStyle.Puzzle)))
			{
				// Adds the current count to the authorized cycles, so a count of 0 changes
				// nothing.
				Game.Instance.CurrentGameBoard.AuthorizedCycles += Game.Instance.CurrentGameBoard.MustAuthorizeCycleCount;
			}
			else
			{
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeDebugAuthCycles1"));
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeDebugAuthCycles2"));
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeDebugAuthCycles3"));
			}
			break;
		case KeyBind.SimSpeedPlus:
			// Same gate as the cycle binds, but without the current-board null test. Speed moves
			// by one per press and is clamped to the range -10 to 10.
			if (Game.Instance.GameSettings.AutoMuteSound || Game.Instance.CurrentGameBoard.GameStyles.Contains(GameStyle.Puzzle))
			{
				GameLoop.Instance.GameSpeed++;
				if (GameLoop.Instance.GameSpeed > 10)
				{
					GameLoop.Instance.GameSpeed = 10;
				}
			}
			else
			{
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeSimSpeed1"));
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeSimSpeed2"));
			}
			break;
		case KeyBind.SimSpeedMinus:
			if (Game.Instance.GameSettings.AutoMuteSound || Game.Instance.CurrentGameBoard.GameStyles.Contains(GameStyle.Puzzle))
			{
				GameLoop.Instance.GameSpeed--;
				if (GameLoop.Instance.GameSpeed < -10)
				{
					GameLoop.Instance.GameSpeed = -10;
				}
			}
			else
			{
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeSimSpeed1"));
				ZenmevelGUIManager.Instance.AddMessage(Language.Current.GetValue("CannotChangeSimSpeed2"));
			}
			break;
		case KeyBind.HintsModeToggle:
			// Reads the current board's mode and writes its opposite to every board, so boards
			// that had drifted apart are put back in step.
			if (Game.Instance.CurrentGameBoard == null)
			{
				break;
			}
			if (Game.Instance.CurrentGameBoard.IsHintsMode)
			{
				foreach (GameBoard gameBoard in Game.Instance.GameBoards)
				{
					gameBoard.IsHintsMode = false;
				}
			}
			else
			{
				foreach (GameBoard gameBoard in Game.Instance.GameBoards)
				{
					gameBoard.IsHintsMode = true;
				}
			}
			break;
		case KeyBind.SecondaryBlockEmit:
			// Emits at the cursor cell, then refreshes activity so the cursor shows.
			TryEmit(BoardSecondaryKeyboard, SecondaryCursorRow, SecondaryCursorColumn);
			RecordSecondaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true);
			break;
		case KeyBind.SecondaryCursorMoveUp:
			// A first press always moves, because InitialActivation bypasses the schedule, and
			// then sets the next repeat. With KeyboardSpeed 5 and a press at cycle 100, the next
			// repeat is due at 105, so held calls at cycles 101 to 104 do not move.
			if (RecordSecondaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true))
			{
				MoveSecondaryCursor(KeyboardCursorDirection.UP);
			}
			break;
		case KeyBind.SecondaryCursorMoveDown:
			if (RecordSecondaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true))
			{
				MoveSecondaryCursor(KeyboardCursorDirection.DOWN);
			}
			break;
		case KeyBind.SecondaryCursorMoveLeft:
			if (RecordSecondaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true))
			{
				MoveSecondaryCursor(KeyboardCursorDirection.LEFT);
			}
			break;
		case KeyBind.SecondaryCursorMoveRight:
			if (RecordSecondaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true))
			{
				MoveSecondaryCursor(KeyboardCursorDirection.RIGHT);
			}
			break;
		case KeyBind.MouseManuallyMarkBlock_4:
			if (BoardMouse != null && !BoardMouse.IsGameOver)
			{
				// This mouse bind uses slot 3 on the cell last hovered, whether or not a block is
				// there.
				MarkBlock(BoardMouse, LastMouseMove_NonSim_BoardRowIndex, LastMouseMove_NonSim_BoardColumnIndex, 3);
			}
			break;
		case KeyBind.SecondaryManuallyMarkBlock:
		case KeyBind.SecondaryManuallyMarkBlock_2:
		case KeyBind.SecondaryManuallyMarkBlock_3:
			if (BoardSecondaryKeyboard != null && !BoardSecondaryKeyboard.IsGameOver)
			{
				int markNumber = 0;
				switch (Bind)
				{
				case KeyBind.SecondaryManuallyMarkBlock:
					markNumber = 0;
					break;
				case KeyBind.SecondaryManuallyMarkBlock_2:
					markNumber = 1;
					break;
				case KeyBind.SecondaryManuallyMarkBlock_3:
					markNumber = 2;
					break;
				}
				// On a board shared with the mouse while the keyboard cursor is idle, marks go to
				// the mouse cell instead of the stale cursor cell.
				if (BoardSecondaryKeyboard == BoardMouse && !SecondaryCursorIsActive)
				{
					MarkBlock(BoardSecondaryKeyboard, LastMouseMove_NonSim_BoardRowIndex, LastMouseMove_NonSim_BoardColumnIndex, markNumber);
				}
				else
				{
					MarkBlock(BoardSecondaryKeyboard, SecondaryCursorRow, SecondaryCursorColumn, markNumber);
				}
			}
			break;
		case KeyBind.SecondaryGoBackToLastMark_1:
		case KeyBind.SecondaryGoBackToLastMark_2:
		case KeyBind.SecondaryGoBackToLastMark_3:
		case KeyBind.SecondaryGoBackToLastMark_4:
		{
			if (BoardSecondaryKeyboard == null || BoardSecondaryKeyboard.IsGameOver)
			{
				break;
			}
			int markNumber = 0;
			switch (Bind)
			{
			case KeyBind.SecondaryGoBackToLastMark_1:
				markNumber = 0;
				break;
			case KeyBind.SecondaryGoBackToLastMark_2:
				markNumber = 1;
				break;
			case KeyBind.SecondaryGoBackToLastMark_3:
				markNumber = 2;
				break;
			case KeyBind.SecondaryGoBackToLastMark_4:
				markNumber = 3;
				break;
			}
			// On a shared board with an idle cursor, this does nothing. The cursor is not moved to
			// a mark while the mouse is in use.
			if (BoardSecondaryKeyboard != BoardMouse || SecondaryCursorIsActive)
			{
				MoveSecondaryCursorToLastMark(markNumber, BoardSecondaryKeyboard);
			}
			break;
		}
		case KeyBind.SecondaryClearMarks:
			if (BoardSecondaryKeyboard != null && !BoardSecondaryKeyboard.IsGameOver)
			{
				// MarkAllBlocks with its default mark of -1 clears every block's mark on the board
				// and empties the matching slots.
				MarkAllBlocks(BoardSecondaryKeyboard);
			}
			break;
		case KeyBind.TertiaryBlockEmit:
			TryEmit(BoardTertiaryKeyboard, TertiaryCursorRow, TertiaryCursorColumn);
			RecordTertiaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true);
			break;
		case KeyBind.TertiaryCursorMoveUp:
			if (RecordTertiaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true))
			{
				MoveTertiaryCursor(KeyboardCursorDirection.UP);
			}
			break;
		case KeyBind.TertiaryCursorMoveDown:
			if (RecordTertiaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true))
			{
				MoveTertiaryCursor(KeyboardCursorDirection.DOWN);
			}
			break;
		case KeyBind.TertiaryCursorMoveLeft:
			if (RecordTertiaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true))
			{
				MoveTertiaryCursor(KeyboardCursorDirection.LEFT);
			}
			break;
		case KeyBind.TertiaryCursorMoveRight:
			if (RecordTertiaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true))
			{
				MoveTertiaryCursor(KeyboardCursorDirection.RIGHT);
			}
			break;
		case KeyBind.TertiaryManuallyMarkBlock:
		case KeyBind.TertiaryManuallyMarkBlock_2:
		case KeyBind.TertiaryManuallyMarkBlock_3:
			if (BoardTertiaryKeyboard != null && !BoardTertiaryKeyboard.IsGameOver)
			{
				int markNumber = 0;
				switch (Bind)
				{
				case KeyBind.TertiaryManuallyMarkBlock:
					markNumber = 0;
					break;
				case KeyBind.TertiaryManuallyMarkBlock_2:
					markNumber = 1;
					break;
				case KeyBind.TertiaryManuallyMarkBlock_3:
					markNumber = 2;
					break;
				}
				if (BoardTertiaryKeyboard == BoardMouse && !TertiaryCursorIsActive)
				{
					MarkBlock(BoardTertiaryKeyboard, LastMouseMove_NonSim_BoardRowIndex, LastMouseMove_NonSim_BoardColumnIndex, markNumber);
				}
				else
				{
					MarkBlock(BoardTertiaryKeyboard, TertiaryCursorRow, TertiaryCursorColumn, markNumber);
				}
			}
			break;
		case KeyBind.TertiaryGoBackToLastMark_1:
		case KeyBind.TertiaryGoBackToLastMark_2:
		case KeyBind.TertiaryGoBackToLastMark_3:
		case KeyBind.TertiaryGoBackToLastMark_4:
		{
			if (BoardTertiaryKeyboard == null || BoardTertiaryKeyboard.IsGameOver)
			{
				break;
			}
			int markNumber = 0;
			switch (Bind)
			{
			case KeyBind.TertiaryGoBackToLastMark_1:
				markNumber = 0;
				break;
			case KeyBind.TertiaryGoBackToLastMark_2:
				markNumber = 1;
				break;
			case KeyBind.TertiaryGoBackToLastMark_3:
				markNumber = 2;
				break;
			case KeyBind.TertiaryGoBackToLastMark_4:
				markNumber = 3;
				break;
			}
			if (BoardTertiaryKeyboard != BoardMouse || TertiaryCursorIsActive)
			{
				MoveTertiaryCursorToLastMark(markNumber, BoardTertiaryKeyboard);
			}
			break;
		}
		case KeyBind.TertiaryClearMarks:
			if (BoardTertiaryKeyboard != null && !BoardTertiaryKeyboard.IsGameOver)
			{
				MarkAllBlocks(BoardTertiaryKeyboard);
			}
			break;
		}
	}

	/// <summary>
	/// A press over a shown window or with no mouse board is ignored, and so is any non-right press
	/// while not Running. A right press on a block starts a drag. A left press on a block tries to
	/// emit it.
	/// </summary>
	private void MouseDown(ClickType ClickType, bool IsDoubleClick)
	{
		if (ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow(CursorZenmevelPointFullRaw) || (Game.Instance.RunStatus != RunStatus.Running && ClickType != ClickType.Right) || BoardMouse == null)
		{
			return;
		}
		// Drag state is reset before the lookup. A press on empty space therefore still ends any
		// earlier drag.
		BoardMouse.IsMouseDraggingBlocks = false;
		BoardMouse.LastMouseDragBlock = null;
		Block blockAtZenmevelPointSim = Game.Instance.GetBlockAtZenmevelPointSim(BoardMouse, BoardMouse.MouseCursorZenmevelPointSim);
		if (blockAtZenmevelPointSim == null)
		{
			return;
		}
		if (ClickType == ClickType.Right)
		{
			// Special blocks cannot start a drag; the board's drag state is cleared instead.
			if (blockAtZenmevelPointSim.Special != SpecialBlockType.None)
			{
				BoardMouse.ClearAfterDrag();
				return;
			}
			// The press position becomes the drag anchor. MouseMove measures all later movement
			// from it.
			BoardMouse.PriorDragMouseCursorZenmevelPointSim = BoardMouse.MouseCursorZenmevelPointSim;
			BoardMouse.LastMouseDragBlock = blockAtZenmevelPointSim;
			// The flag was cleared at the top of this method, so the drag list restarts with the
			// pressed block.
			if (!BoardMouse.IsMouseDraggingBlocks)
			{
				BoardMouse.IsMouseDraggingBlocks = true;
				CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Clear();
				CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Add(blockAtZenmevelPointSim);
			}
			// The drag colour limits which blocks a drag may re-aim. Null means any colour, and a
			// MatchesAll colour also becomes null.
			if (Game.Instance.GameSettings.AllowDragAcrossAnyColors)
			{
				BoardMouse.MouseDraggingColor = null;
				BoardMouse.LastSwitchedColorChangeBlock = null;
			}
			else
			{
				BoardMouse.MouseDraggingColor = blockAtZenmevelPointSim.BlockColor;
				if (BoardMouse.MouseDraggingColor != null && BoardMouse.MouseDraggingColor.MatchesAll)
				{
					BoardMouse.MouseDraggingColor = null;
				}
				// A remembered block no longer on the board is forgotten. Pressing the remembered
				// block again clears it. Otherwise the pressed block is remembered when a drag
				// colour is set and differs from the old block's colour.
				if (BoardMouse.LastSwitchedColorChangeBlock != null && !BoardMouse.Blocks.Contains(BoardMouse.LastSwitchedColorChangeBlock))
				{
					BoardMouse.LastSwitchedColorChangeBlock = null;
				}
				if (BoardMouse.LastSwitchedColorChangeBlock == blockAtZenmevelPointSim)
				{
					BoardMouse.LastSwitchedColorChangeBlock = null;
				}
				else if (BoardMouse.MouseDraggingColor != null && (BoardMouse.LastSwitchedColorChangeBlock == null || BoardMouse.LastSwitchedColorChangeBlock.BlockColor != BoardMouse.MouseDraggingColor))
				{
					BoardMouse.LastSwitchedColorChangeBlock = blockAtZenmevelPointSim;
				}
			}
			// The hint colour is taken from the pressed block in both colour modes. Smart drag
			// later compares it against block colours.
			BoardMouse.HintColor = blockAtZenmevelPointSim.BlockColor;
			if (BoardMouse.HintColor != null && BoardMouse.HintColor.MatchesAll)
			{
				BoardMouse.HintColor = null;
			}
		}
		else if (ClickType == ClickType.Left)
		{
			TryEmit(blockAtZenmevelPointSim);
		}
	}

	/// <summary>
	/// Does nothing when the block has no board, the game is over or the board cycle is 0 or below.
	/// An allowed emission is not applied here; it is sent to the board host as a BlockEmission
	/// command carrying the block's id. A refused one shakes the block unless it is already
	/// shaking.
	/// </summary>
	private void TryEmit(Block Block)
	{
		if (Block.Board == null || Block.Board.IsGameOver || Block.Board.GameCycle <= 0)
		{
			return;
		}
		bool shouldShake = false;
		if (Block.CanTryEmit(IsStandardClick: true))
		{
			GameCommand gameCommand = GameCommand.Create(GameCommandType.BlockEmission, -1, Block.Board.BoardIndex, Block.Board.GameSessionIndex);
			gameCommand.FillInt(Block.GameBoardBlockID);
			NetworkHandling.Instance.SendGameCommandToBoardHost(gameCommand);
		}
		else
		{
			shouldShake = true;
		}
		if (shouldShake && Block.WholeBlockShaker == null)
		{
			Block.WholeBlockShaker = new Shaker(29, 2);
		}
	}

	/// <summary>
	/// Keyboard form: looks up the block at the given cell and ignores empty cells or a null board.
	/// </summary>
	private void TryEmit(GameBoard Board, int Row, int Column)
	{
		if (Board != null)
		{
			Block blockAtRowCol = Game.Instance.GetBlockAtRowCol(Board, Row, Column);
			if (blockAtRowCol != null)
			{
				TryEmit(blockAtRowCol);
			}
		}
	}

	/// <summary>
	/// Resolves a cell to its block, then applies the mark rules of MarkBlock(Block, int).
	/// </summary>
	private void MarkBlock(GameBoard Board, int Row, int Column, int MarkNumber)
	{
		if (Board != null)
		{
			Block blockAtRowCol = Game.Instance.GetBlockAtRowCol(Board, Row, Column);
			if (blockAtRowCol != null)
			{
				MarkBlock(blockAtRowCol, MarkNumber);
			}
		}
	}

	/// <summary>
	/// The default mark of -1 clears every block instead of marking them.
	/// </summary>
	private void MarkAllBlocks(GameBoard Board, int MarkNumber = -1)
	{
		if (Board == null)
		{
			return;
		}
		foreach (Block block in Board.Blocks)
		{
			MarkBlock(block, MarkNumber);
		}
	}

	/// <summary>
	/// Keeps each mark number on at most one block through lastBlocksMarked. Giving mark 1 to block
	/// B while block A holds it sets A.Mark to -1 and stores B in slot 1. Giving a block the mark
	/// it already has toggles it off.
	/// </summary>
	private void MarkBlock(Block Block, int MarkNumber)
	{
		// A negative mark removes the block from every slot; the block's Mark is then set to that
		// negative value below.
		if (MarkNumber < 0)
		{
			for (int i = 0; i < Configuration.DistinctMarkCount; i++)
			{
				if (lastBlocksMarked[i] == Block)
				{
					lastBlocksMarked[i] = null;
				}
			}
		}
		// Toggle: reapplying the block's own mark clears both the block and its slot.
		if (MarkNumber >= 0 && Block.Mark >= 0 && Block.Mark == MarkNumber)
		{
			Block.Mark = -1;
			lastBlocksMarked[MarkNumber] = null;
			return;
		}
		// The previous holder of this mark, on any board, loses it first.
		if (MarkNumber >= 0 && MarkNumber < Configuration.DistinctMarkCount && lastBlocksMarked[MarkNumber] != null)
		{
			lastBlocksMarked[MarkNumber].Mark = -1;
			lastBlocksMarked[MarkNumber] = null;
		}
		Block.Mark = MarkNumber;
		if (MarkNumber >= 0 && MarkNumber < Configuration.DistinctMarkCount)
		{
			lastBlocksMarked[MarkNumber] = Block;
		}
	}

	/// <summary>
	/// Moves the cursor to the cell of the block that holds the mark, if that block is on the given
	/// board. An empty slot leaves the cursor where it is.
	/// </summary>
	private void MoveSecondaryCursorToLastMark(int MarkNumber, GameBoard Board)
	{
		if (MarkNumber >= 0 && MarkNumber < Configuration.DistinctMarkCount)
		{
			Block block = lastBlocksMarked[MarkNumber];
			if (block != null && block.Board == Board)
			{
				SecondaryCursorRow = block.Row;
				SecondaryCursorColumn = block.Column;
			}
		}
	}

	/// <summary>
	/// Tertiary counterpart of MoveSecondaryCursorToLastMark.
	/// </summary>
	private void MoveTertiaryCursorToLastMark(int MarkNumber, GameBoard Board)
	{
		if (MarkNumber >= 0 && MarkNumber < Configuration.DistinctMarkCount)
		{
			Block block = lastBlocksMarked[MarkNumber];
			if (block != null && block.Board == Board)
			{
				TertiaryCursorRow = block.Row;
				TertiaryCursorColumn = block.Column;
			}
		}
	}

	/// <summary>
	/// Any recognised release ends the mouse drag on the mouse board.
	/// </summary>
	private void MouseUp(ClickType ClickType, bool IsDoubleClick)
	{
		if (BoardMouse != null)
		{
			BoardMouse.ClearAfterDrag();
		}
	}

	/// <summary>
	/// Mouse drag logic, run on each mouse-state update. The block where the drag started is aimed
	/// at the cursor once the cursor leaves it. Once the cursor passes a distance threshold from
	/// the anchor along a row or column, every block between the anchor and the cursor gets the
	/// drag direction. The threshold is either fixed or grows with recent movement.
	/// </summary>
	private void MouseMove()
	{
		if (BoardMouse == null)
		{
			return;
		}
		// The drag has ended but smart-drag records remain, so every quasi-lock on the board is
		// released and the record is cleared.
		if (!BoardMouse.IsMouseDraggingBlocks && CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Count > 0)
		{
			foreach (Block boardBlock in BoardMouse.Blocks)
			{
				boardBlock.IsSmartDragQuasiLocked = false;
			}
			CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Clear();
		}
		// No movement since the anchor means nothing to do. The hovered cell is then not refreshed
		// either.
		if (BoardMouse.MouseCursorZenmevelPointSim == BoardMouse.PriorDragMouseCursorZenmevelPointSim)
		{
			return;
		}
		ZenmevelPoint cursorRowCol = Game.Instance.BoardZenmevelPointToRowColUnconstrainedSim(BoardMouse, BoardMouse.MouseCursorZenmevelPointSim);
		LastMouseMove_NonSim_BoardColumnIndex = cursorRowCol.X;
		LastMouseMove_NonSim_BoardRowIndex = cursorRowCol.Y;
		if (!BoardMouse.IsMouseDraggingBlocks)
		{
			return;
		}
		// In smart drag, every block already re-aimed this drag becomes quasi-locked. In
		// cross-colour mode only those matching the hint colour, or all of them when there is no
		// hint, are locked.
		if (Game.Instance.GameSettings.SmartDragMode)
		{
			foreach (Block changedBlock in CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections)
			{
				if (!Game.Instance.GameSettings.AllowDragAcrossAnyColors || BoardMouse.HintColor == null || BoardMouse.HintColor == changedBlock.BlockColor)
				{
					changedBlock.IsSmartDragQuasiLocked = true;
				}
			}
		}
		int deltaX = BoardMouse.MouseCursorZenmevelPointSim.X - BoardMouse.PriorDragMouseCursorZenmevelPointSim.X;
		int deltaY = BoardMouse.MouseCursorZenmevelPointSim.Y - BoardMouse.PriorDragMouseCursorZenmevelPointSim.Y;
		int absDeltaX = Math.Abs(deltaX);
		int absDeltaY = Math.Abs(deltaY);
		// A block whose Board is null is treated as absent, both under the cursor and as the
		// remembered drag block.
		Block blockAtZenmevelPointSim = Game.Instance.GetBlockAtZenmevelPointSim(BoardMouse, BoardMouse.MouseCursorZenmevelPointSim);
		if (blockAtZenmevelPointSim != null && blockAtZenmevelPointSim.Board == null)
		{
			blockAtZenmevelPointSim = null;
		}
		// Origin block: the last drag block while it is still on a board, otherwise whatever is
		// under the cursor.
		Block block = BoardMouse.LastMouseDragBlock;
		if (block != null && block.Board == null)
		{
			block = null;
		}
		if (block == null)
		{
			block = blockAtZenmevelPointSim;
		}
		BlockDirection blockDirection = BlockDirection.Length;
		bool directionSetOnDragBlock = false;
		// The origin is aimed only once the cursor is off it, and only if it is not special and
		// its colour passes the drag-colour rule. A match, a null or wildcard colour, or a colour
		// index equal to the drag colour's emitted index all pass.
		if (block != null && blockAtZenmevelPointSim != block && (BoardMouse.MouseDraggingColor == null || block.BlockColor == BoardMouse.MouseDraggingColor || block.BlockColor == null || block.BlockColor.MatchesAll || BoardMouse.MouseDraggingColor.EmitsColorIndex == block.BlockColor.ColorIndex) && block.Special == SpecialBlockType.None)
		{
			// Direction from the block's centre to the cursor along the larger offset. An offset
			// of (30, -10) gives Right and (0, -20) gives Up. A tie such as (10, 10) goes
			// horizontal, because the horizontal tests come first.
			int blockCenterX = block.XSim + Configuration.BlockHalfSizeSim;
			int blockCenterY = block.YSim + Configuration.BlockHalfSizeSim;
			int offsetX = BoardMouse.MouseCursorZenmevelPointSim.X - blockCenterX;
			int offsetY = BoardMouse.MouseCursorZenmevelPointSim.Y - blockCenterY;
			int absOffsetX = Math.Abs(offsetX);
			int absOffsetY = Math.Abs(offsetY);
			if (offsetX > 0 && absOffsetX >= absOffsetY)
			{
				blockDirection = BlockDirection.Right;
			}
			else if (offsetX < 0 && absOffsetX >= absOffsetY)
			{
				blockDirection = BlockDirection.Left;
			}
			else if (offsetY > 0 && absOffsetX <= absOffsetY)
			{
				blockDirection = BlockDirection.Down;
			}
			else if (offsetY < 0 && absOffsetX <= absOffsetY)
			{
				blockDirection = BlockDirection.Up;
			}
			if (blockDirection != BlockDirection.Length)
			{
				// Smart drag rule: a block changed earlier in this drag, but not most recently, is
				// left alone. The exception is cross-colour mode with a hint colour different from
				// its own: the block is then moved to the end of the list and re-aimed. A block
				// not yet changed is appended.
				bool shouldSetDirection = true;
				if (Game.Instance.GameSettings.SmartDragMode)
				{
					bool alreadyChanged = CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Contains(block);
					bool isLastChanged = CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections[CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Count - 1] == block;
					if (alreadyChanged && !isLastChanged)
					{
						if (Game.Instance.GameSettings.AllowDragAcrossAnyColors && BoardMouse.HintColor != null && BoardMouse.HintColor != block.BlockColor)
						{
							CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Remove(block);
							CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Add(block);
						}
						else
						{
							shouldSetDirection = false;
						}
					}
					else if (!alreadyChanged)
					{
						CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Add(block);
					}
				}
				if (shouldSetDirection)
				{
					if (block.IsDirectionLocked)
					{
						PlayBlockDirectionLockedSound(block);
					}
					else
					{
						// Single-direction blocks take the new direction. Two-way blocks only
						// switch axis. Other directions are left unchanged.
						switch (block.Direction)
						{
						case BlockDirection.Up:
						case BlockDirection.Down:
						case BlockDirection.Left:
						case BlockDirection.Right:
							block.SetDirection(blockDirection);
							break;
						case BlockDirection.UpDown:
						case BlockDirection.LeftRight:
							switch (blockDirection)
							{
							case BlockDirection.Left:
							case BlockDirection.Right:
								block.SetDirection(BlockDirection.LeftRight);
								break;
							case BlockDirection.Up:
							case BlockDirection.Down:
								block.SetDirection(BlockDirection.UpDown);
								break;
							}
							break;
						}
					}
				}
				// Set even when the block was locked or skipped, so the later loop does not aim
				// the origin a second time with the drag direction.
				directionSetOnDragBlock = true;
			}
		}
		int minimumDragDistance;
		bool allowLeft = true;
		bool allowRight = true;
		bool allowUp = true;
		bool allowDown = true;
		// Adaptive sensitivity. Per-direction movement from recent cycles decides which directions
		// may count and how far the cursor must move before a drag step.
		if (Game.Instance.GameSettings.UseSpaceTimeVortexMouseDragSensitivityCalculation)
		{
			if (CheckMouseMove_LastCyclesToRetainHistoricalVectorMagnitudes != Game.Instance.GameSettings.CyclesToRetainHistoricalVectorMagnitudes)
			{
				CheckMouseMove_HistoricalVectorMagnitudes_Left = new int[Game.Instance.GameSettings.CyclesToRetainHistoricalVectorMagnitudes];
				CheckMouseMove_HistoricalVectorMagnitudes_Right = new int[Game.Instance.GameSettings.CyclesToRetainHistoricalVectorMagnitudes];
				CheckMouseMove_HistoricalVectorMagnitudes_Up = new int[Game.Instance.GameSettings.CyclesToRetainHistoricalVectorMagnitudes];
				CheckMouseMove_HistoricalVectorMagnitudes_Down = new int[Game.Instance.GameSettings.CyclesToRetainHistoricalVectorMagnitudes];
				CheckMouseMove_LastCyclesToRetainHistoricalVectorMagnitudes = Game.Instance.GameSettings.CyclesToRetainHistoricalVectorMagnitudes;
			}
			// Cycles since the last update. If the last update was at cycle 40 and the board is at
			// 43, the history shifts by 3.
			int cyclesElapsed = BoardMouse.GameCycle - CheckMouseMove_LastBoardMouseCycle;
			CheckMouseMove_LastBoardMouseCycle = BoardMouse.GameCycle;
			int historyLeft = 0;
			int historyRight = 0;
			int historyUp = 0;
			int historyDown = 0;
			if (cyclesElapsed > 0)
			{
				// A gap as long as the history wipes it, so the history sums stay 0 and no
				// direction is filtered out.
				if (cyclesElapsed >= CheckMouseMove_LastCyclesToRetainHistoricalVectorMagnitudes)
				{
					for (int i = 0; i < CheckMouseMove_LastCyclesToRetainHistoricalVectorMagnitudes; i++)
					{
						CheckMouseMove_HistoricalVectorMagnitudes_Left[i] = 0;
						CheckMouseMove_HistoricalVectorMagnitudes_Right[i] = 0;
						CheckMouseMove_HistoricalVectorMagnitudes_Up[i] = 0;
						CheckMouseMove_HistoricalVectorMagnitudes_Down[i] = 0;
					}
				}
				else
				{
					// Shifts entries toward older slots, working from the top down so that no
					// source is overwritten before it is copied. With length 4 and one elapsed
					// cycle, [a,b,c,d] becomes [0,a,b,c] and the sums are a+b+c. With 0 elapsed
					// cycles nothing shifts and the sums stay 0.
					for (int k = CheckMouseMove_LastCyclesToRetainHistoricalVectorMagnitudes - 1; k >= cyclesElapsed; k--)
					{
						CheckMouseMove_HistoricalVectorMagnitudes_Left[k] = CheckMouseMove_HistoricalVectorMagnitudes_Left[k - cyclesElapsed];
						historyLeft += CheckMouseMove_HistoricalVectorMagnitudes_Left[k];
						CheckMouseMove_HistoricalVectorMagnitudes_Right[k] = CheckMouseMove_HistoricalVectorMagnitudes_Right[k - cyclesElapsed];
						historyRight += CheckMouseMove_HistoricalVectorMagnitudes_Right[k];
						CheckMouseMove_HistoricalVectorMagnitudes_Up[k] = CheckMouseMove_HistoricalVectorMagnitudes_Up[k - cyclesElapsed];
						historyUp += CheckMouseMove_HistoricalVectorMagnitudes_Up[k];
						CheckMouseMove_HistoricalVectorMagnitudes_Down[k] = CheckMouseMove_HistoricalVectorMagnitudes_Down[k - cyclesElapsed];
						historyDown += CheckMouseMove_HistoricalVectorMagnitudes_Down[k];
					}
					for (int j = 0; j < cyclesElapsed; j++)
					{
						CheckMouseMove_HistoricalVectorMagnitudes_Left[j] = 0;
						CheckMouseMove_HistoricalVectorMagnitudes_Right[j] = 0;
						CheckMouseMove_HistoricalVectorMagnitudes_Up[j] = 0;
						CheckMouseMove_HistoricalVectorMagnitudes_Down[j] = 0;
					}
				}
			}
			// Splits this move into four non-negative parts. A delta of (-12, 5) adds 12 to Left
			// and 5 to Down in slot 0.
			int addedLeft = ((deltaX < 0) ? absDeltaX : 0);
			int addedRight = ((deltaX > 0) ? absDeltaX : 0);
			int addedUp = ((deltaY < 0) ? absDeltaY : 0);
			int addedDown = ((deltaY > 0) ? absDeltaY : 0);
			CheckMouseMove_HistoricalVectorMagnitudes_Left[0] += addedLeft;
			CheckMouseMove_HistoricalVectorMagnitudes_Right[0] += addedRight;
			CheckMouseMove_HistoricalVectorMagnitudes_Up[0] += addedUp;
			CheckMouseMove_HistoricalVectorMagnitudes_Down[0] += addedDown;
			// The total includes this move, but the direction filter below uses only earlier
			// cycles.
			int totalMagnitude = historyLeft + addedLeft + historyRight + addedRight + historyUp + addedUp + historyDown + addedDown;
			int majorMagnitude = historyLeft;
			if (majorMagnitude < historyRight)
			{
				majorMagnitude = historyRight;
			}
			if (majorMagnitude < historyUp)
			{
				majorMagnitude = historyUp;
			}
			if (majorMagnitude < historyDown)
			{
				majorMagnitude = historyDown;
			}
			// A direction whose history is below the set percentage of the largest history is
			// blocked. With Left 200, Up 30 and a setting of 20, Up gives 30*100/200 = 15, so Up
			// is blocked. Integer division rounds down.
			if (majorMagnitude > 0)
			{
				if (historyLeft * 100 / majorMagnitude < Game.Instance.GameSettings.MinimumPercentOfMajorVectorForDragConsideration)
				{
					allowLeft = false;
				}
				if (historyRight * 100 / majorMagnitude < Game.Instance.GameSettings.MinimumPercentOfMajorVectorForDragConsideration)
				{
					allowRight = false;
				}
				if (historyUp * 100 / majorMagnitude < Game.Instance.GameSettings.MinimumPercentOfMajorVectorForDragConsideration)
				{
					allowUp = false;
				}
				if (historyDown * 100 / majorMagnitude < Game.Instance.GameSettings.MinimumPercentOfMajorVectorForDragConsideration)
				{
					allowDown = false;
				}
			}
			// Threshold = MaximumDragSensitivity + min((total / increment) * 1000, cap). With a
			// total of 2500 and an increment of 1000, 2500 / 1000 = 2 in integer division, so 2000
			// is added unless the cap is lower.
			minimumDragDistance = Game.Instance.GameSettings.MaximumDragSensitivity;
			int desensitization = totalMagnitude / Game.Instance.GameSettings.DragVectorMagnitudePerDesensitizationIncrement;
			desensitization *= 1000;
			if (desensitization > Game.Instance.GameSettings.MaximumDragDesensitization)
			{
				desensitization = Game.Instance.GameSettings.MaximumDragDesensitization;
			}
			minimumDragDistance += desensitization;
		}
		else
		{
			minimumDragDistance = Game.Instance.GameSettings.MinMouseDragDistSim;
		}
		// Too short on both axes: the anchor stays put, so movement builds up across calls until
		// it passes the threshold.
		if (absDeltaX < minimumDragDistance && absDeltaY < minimumDragDistance)
		{
			return;
		}
		// From here the anchor moves to the cursor and the last drag block becomes the hovered
		// block, even if no direction is applied below.
		ZenmevelPoint priorDragMouseCursorZenmevelPointSim = BoardMouse.PriorDragMouseCursorZenmevelPointSim;
		BoardMouse.LastMouseDragBlock = blockAtZenmevelPointSim;
		BoardMouse.PriorDragMouseCursorZenmevelPointSim = BoardMouse.MouseCursorZenmevelPointSim;
		if (blockAtZenmevelPointSim == null || block == null)
		{
			return;
		}
		// A step that changed both row and column is diagonal and is dropped.
		ZenmevelPoint priorRowCol = Game.Instance.BoardZenmevelPointToRowColUnconstrainedSim(BoardMouse, priorDragMouseCursorZenmevelPointSim);
		if (priorRowCol.X != cursorRowCol.X && priorRowCol.Y != cursorRowCol.Y)
		{
			return;
		}
		BlockDirection dragDirection = BlockDirection.Length;
		// Direction of the move from the old anchor along its larger axis, with ties going
		// horizontal. A direction blocked by the history filter leaves Length, and the method
		// returns.
		if (absDeltaX < absDeltaY)
		{
			if (BoardMouse.MouseCursorZenmevelPointSim.Y < priorDragMouseCursorZenmevelPointSim.Y)
			{
				if (allowUp)
				{
					dragDirection = BlockDirection.Up;
				}
			}
			else if (BoardMouse.MouseCursorZenmevelPointSim.Y > priorDragMouseCursorZenmevelPointSim.Y && allowDown)
			{
				dragDirection = BlockDirection.Down;
			}
		}
		else if (BoardMouse.MouseCursorZenmevelPointSim.X < priorDragMouseCursorZenmevelPointSim.X)
		{
			if (allowLeft)
			{
				dragDirection = BlockDirection.Left;
			}
		}
		else if (BoardMouse.MouseCursorZenmevelPointSim.X > priorDragMouseCursorZenmevelPointSim.X && allowRight)
		{
			dragDirection = BlockDirection.Right;
		}
		if (dragDirection == BlockDirection.Length)
		{
			return;
		}
		// The working list always starts with the origin block.
		BoardMouse.WorkingDragBlocks.Clear();
		BoardMouse.WorkingDragBlocks.Add(block);
		if (blockAtZenmevelPointSim != block)
		{
			// Walks from the old anchor toward the cursor in block-size steps along the main axis,
			// collecting each new block it meets. The walk stops past the cursor or at an empty
			// point. Afterwards the hovered block is appended if the walk did not end on it, even
			// across a gap.
			ZenmevelPoint walkPoint = priorDragMouseCursorZenmevelPointSim;
			ZenmevelPoint walkEnd = priorDragMouseCursorZenmevelPointSim;
			ZenmevelPoint walkStep = ZenmevelPoint.Create(0, 0);
			Block lastWalkedBlock = block;
			Block walkedBlock = block;
			if (absDeltaX < absDeltaY)
			{
				if (BoardMouse.MouseCursorZenmevelPointSim.Y < priorDragMouseCursorZenmevelPointSim.Y)
				{
					walkEnd.Y = BoardMouse.MouseCursorZenmevelPointSim.Y;
					walkStep.Y = -Configuration.BlockSizeSim;
				}
				else if (BoardMouse.MouseCursorZenmevelPointSim.Y > priorDragMouseCursorZenmevelPointSim.Y)
				{
					walkEnd.Y = BoardMouse.MouseCursorZenmevelPointSim.Y;
					walkStep.Y = Configuration.BlockSizeSim;
				}
			}
			else if (BoardMouse.MouseCursorZenmevelPointSim.X < priorDragMouseCursorZenmevelPointSim.X)
			{
				walkEnd.X = BoardMouse.MouseCursorZenmevelPointSim.X;
				walkStep.X = -Configuration.BlockSizeSim;
			}
			else if (BoardMouse.MouseCursorZenmevelPointSim.X > priorDragMouseCursorZenmevelPointSim.X)
			{
				walkEnd.X = BoardMouse.MouseCursorZenmevelPointSim.X;
				walkStep.X = Configuration.BlockSizeSim;
			}
			while (true)
			{
				walkPoint.X += walkStep.X;
				walkPoint.Y += walkStep.Y;
				// Stops once the walk point has passed the cursor on the moving axis.
				if ((walkStep.X < 0 && walkPoint.X < walkEnd.X) || (walkStep.X > 0 && walkPoint.X > walkEnd.X) || (walkStep.Y < 0 && walkPoint.Y < walkEnd.Y) || (walkStep.Y > 0 && walkPoint.Y > walkEnd.Y))
				{
					break;
				}
				walkedBlock = Game.Instance.GetBlockAtZenmevelPointSim(BoardMouse, walkPoint);
				// Consecutive steps inside the same block add it only once.
				if (walkedBlock == lastWalkedBlock)
				{
					continue;
				}
				if (walkedBlock == null)
				{
					break;
				}
				BoardMouse.WorkingDragBlocks.Add(walkedBlock);
				lastWalkedBlock = walkedBlock;
			}
			if (lastWalkedBlock != blockAtZenmevelPointSim)
			{
				BoardMouse.WorkingDragBlocks.Add(blockAtZenmevelPointSim);
			}
		}
		// Applies the drag direction to the collected blocks. The origin is skipped when it was
		// already aimed above. Blocks fail through the same colour, special, smart-drag and lock
		// checks as the origin.
		foreach (Block workingDragBlock in BoardMouse.WorkingDragBlocks)
		{
			if (!directionSetOnDragBlock || workingDragBlock != block)
			{
				if (BoardMouse.MouseDraggingColor != null && workingDragBlock.BlockColor != BoardMouse.MouseDraggingColor && workingDragBlock.BlockColor != null && !workingDragBlock.BlockColor.MatchesAll && BoardMouse.MouseDraggingColor.EmitsColorIndex != workingDragBlock.BlockColor.ColorIndex)
				{
					continue;
				}
				if (workingDragBlock.Special != SpecialBlockType.None)
				{
					continue;
				}
				if (Game.Instance.GameSettings.SmartDragMode)
				{
					bool alreadyChanged = CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Contains(workingDragBlock);
					bool isLastChanged = CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections[CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Count - 1] == workingDragBlock;
					if (alreadyChanged && !isLastChanged)
					{
						if (Game.Instance.GameSettings.AllowDragAcrossAnyColors && BoardMouse.HintColor != null && BoardMouse.HintColor != workingDragBlock.BlockColor)
						{
							CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Remove(workingDragBlock);
							CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Add(workingDragBlock);
						}
						else
						{
							continue;
						}
					}
					else if (!alreadyChanged)
					{
						CheckMouseMove_BlocksDirectionChangedSinceStartedChangingDirections.Add(workingDragBlock);
					}
				}
				if (workingDragBlock.IsDirectionLocked)
				{
					PlayBlockDirectionLockedSound(workingDragBlock);
					continue;
				}
				switch (workingDragBlock.Direction)
				{
				case BlockDirection.Up:
				case BlockDirection.Down:
				case BlockDirection.Left:
				case BlockDirection.Right:
					workingDragBlock.SetDirection(dragDirection);
					break;
				case BlockDirection.UpDown:
				case BlockDirection.LeftRight:
					switch (dragDirection)
					{
					case BlockDirection.Left:
					case BlockDirection.Right:
						workingDragBlock.SetDirection(BlockDirection.LeftRight);
						break;
					case BlockDirection.Up:
					case BlockDirection.Down:
						workingDragBlock.SetDirection(BlockDirection.UpDown);
						break;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// All four edges count as inside.
	/// </summary>
	public bool IsZenmevelPointWithinZenmevelRectangle(ZenmevelPoint ZenmevelPoint, ZenmevelRectangle ZenmevelRectangle)
	{
		if (ZenmevelPoint.X >= ZenmevelRectangle.X && ZenmevelPoint.X <= ZenmevelRectangle.Right && ZenmevelPoint.Y >= ZenmevelRectangle.Y && ZenmevelPoint.Y <= ZenmevelRectangle.Bottom)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Escape key path: forced clicks off, run status changes allowed.
	/// </summary>
	public void btnMainMenu_MouseDown()
	{
		btnMainMenu_MouseDown(false, true);
	}

	/// <summary>
	/// Acts as a toggle. When no window is open, the game is paused and a menu is shown: the quick
	/// game menu, the last shown window, the puzzle menu or the main menu. When a window is open,
	/// the game resumes unless it is at GameStart. A blocking popup stops everything unless
	/// ForceClick is set.
	/// </summary>
	public void btnMainMenu_MouseDown(bool ForceClick, bool AllowSetRunStatus)
	{
		if (GameOverPopup.Instance.IsVisible)
		{
			GameOverPopup.Instance.IsVisible = false;
		}
		if (!ForceClick && ZenmevelGUIManager.Instance.GetIsPopupBlockingOtherInput())
		{
			return;
		}
		if (!ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true))
		{
			if (AllowSetRunStatus)
			{
				Game.Instance.SetRunStatus(RunStatus.Paused, ShowPauseBar: true, SendNetworkMessage: true);
			}
			if (Game.Instance.CurrentGameBoard != null && Game.Instance.CurrentGameBoard.IsQuickGame)
			{
				ZenmevelGUIManager.Instance.ShowLastShownWindowOrThis(QuickGameMenu.Instance);
			}
			else if (Game.Instance.CurrentGameBoard != null)
			{
				if (ZenmevelGUIManager.Instance.LastShownWindow != null)
				{
					ZenmevelGUIManager.Instance.LastShownWindow.IsVisible = true;
				}
				else
				{
					PuzzleMenu.Instance.ShowUsingLevelSetLastUsedToActuallyStartGame();
				}
			}
			else
			{
				ZenmevelGUIManager.Instance.ShowLastShownWindowOrThis(MainMenu.Instance);
			}
		}
		else if (AllowSetRunStatus && Game.Instance.RunStatus != RunStatus.GameStart)
		{
			Game.Instance.SetRunStatus(RunStatus.Running, ShowPauseBar: true, SendNetworkMessage: true);
		}
	}

	/// <summary>
	/// Pausing a running game lets the help popup resume it when done. Otherwise the visible
	/// windows are pushed so they can be restored.
	/// </summary>
	public void btnInGameHelp_MouseDown()
	{
		bool ReturnToSimOnDone = false;
		if (Game.Instance.RunStatus == RunStatus.Running)
		{
			Game.Instance.SetRunStatus(RunStatus.Paused, ShowPauseBar: false, SendNetworkMessage: true);
			ReturnToSimOnDone = true;
		}
		else
		{
			ZenmevelGUIManager.Instance.PushCurrentVisibleWindowSet();
		}
		InGameHelpPopup.Instance.Show(ReturnToSimOnDone, Game.Instance.GameBoards.Count > 0);
	}

	public void btnFullScreen_MouseDown()
	{
		// Switches between full screen and windowed through the startup resolution code.
		Startup.SetScreenResolution(!Screen.fullScreen);
		SettingsMenu.Instance.DoNotReinitializeOnNextPreShow = false;
	}

	public void btnRestart_MouseDown()
	{
		if (GameOverPopup.Instance.IsVisible)
		{
			GameOverPopup.Instance.IsVisible = false;
		}
		// After PlayAgain, a paused game is set running without the pause bar.
		Game.Instance.PlayAgain();
		if (Game.Instance.RunStatus == RunStatus.Paused)
		{
			Game.Instance.SetRunStatus(RunStatus.Running, ShowPauseBar: false, SendNetworkMessage: true);
		}
	}

	public void btnNextLevel_MouseDown()
	{
		if (GameOverPopup.Instance.IsVisible)
		{
			GameOverPopup.Instance.IsVisible = false;
		}
		if (Game.Instance.CurrentGameBoard != null)
		{
			Game.Instance.PlayNext();
		}
	}

	public void btnQuit_MouseDown()
	{
		// ForceClose runs only from the confirm callback; cancelling has no action.
		ConfirmPopup.Instance.Show(Language.Current.GetValue("AreYouSureYouWantToQuit"), delegate
		{
			Game.Instance.ForceClose();
		}, null);
	}

	public void btnSettings_MouseDown()
	{
		if (!SettingsMenu.Instance.IsVisible)
		{
			SettingsMenu.Instance.ShowAndReturnToCurrentWindowWhenDone();
		}
	}

	public void btnIWantMore_MouseDown()
	{
		IWantMorePopup.Instance.Show();
	}

	/// <summary>
	/// Returns null for coordinates off the board. Tiles is indexed column first.
	/// </summary>
	public GameBoardTile GetTileAtColRow(GameBoard Board, int col, int row)
	{
		if (col < 0 || col >= Board.Width)
		{
			return null;
		}
		if (row < 0 || row >= Board.Height)
		{
			return null;
		}
		return Board.Tiles[col, row];
	}

	/// <summary>
	/// With two local players and two boards, mouse and secondary keyboard each go to the left or
	/// right board by setting, and the tertiary cursor follows the mouse. Otherwise every input
	/// uses the current board. With no current board the fields keep their old values.
	/// </summary>
	public void AssignInputsToBoards()
	{
		if (Game.Instance.NumberLocalPlayers == 2 && Game.Instance.GameBoards.Count == 2)
		{
			if (Game.Instance.GameSettings.MouseAssignedToLeftBoard)
			{
				BoardMouse = Game.Instance.GameBoards[0];
			}
			else
			{
				BoardMouse = Game.Instance.GameBoards[1];
			}
			if (Game.Instance.GameSettings.KeyboardAssignedToLeftBoard)
			{
				BoardSecondaryKeyboard = Game.Instance.GameBoards[0];
			}
			else
			{
				BoardSecondaryKeyboard = Game.Instance.GameBoards[1];
			}
			BoardTertiaryKeyboard = BoardMouse;
		}
		else if (Game.Instance.CurrentGameBoard != null)
		{
			BoardMouse = Game.Instance.CurrentGameBoard;
			BoardSecondaryKeyboard = Game.Instance.CurrentGameBoard;
			BoardTertiaryKeyboard = Game.Instance.CurrentGameBoard;
		}
		foreach (GameBoard gameBoard in Game.Instance.GameBoards)
		{
			// With one local player, each versus board other than the current one that has no AI
			// gets one. Boards that fail this test and have an AI get Shutdown called.
			if (Game.Instance.NumberLocalPlayers == 1 && gameBoard.PlayerRelationshipData.IsVs && gameBoard.AI == null && gameBoard != Game.Instance.CurrentGameBoard)
			{
				if (gameBoard.AI == null)
				{
					new BoardAI(gameBoard);
				}
			}
			else if (gameBoard.AI != null)
			{
				gameBoard.AI.Shutdown();
			}
		}
	}

	/// <summary>
	/// Marks the secondary cursor active, then reports whether the bind may act now. It is allowed
	/// on initial presses or once the scheduled cycle is reached, and each allowed use schedules
	/// the next at cycle + KeyboardSpeed. IgnoreDelayCycles returns true without rescheduling when
	/// the bind is not due. The result is false only with no board.
	/// </summary>
	private bool RecordSecondaryCursorActivity(KeyBind KeyBind, bool InitialActivation, bool IgnoreDelayCycles)
	{
		if (BoardSecondaryKeyboard == null)
		{
			return false;
		}
		LastGameSecondOfSecondaryCursorActivity = Game.Instance.TotalInGameSeconds;
		if (!nextAllowedCycle.ContainsKey(KeyBind))
		{
			// The first use of a bind seeds its entry with the current cycle, so the first check
			// passes.
			nextAllowedCycle[KeyBind] = BoardSecondaryKeyboard.GameCycle;
		}
		bool isAllowedNow = InitialActivation || nextAllowedCycle[KeyBind] <= BoardSecondaryKeyboard.GameCycle;
		if (isAllowedNow)
		{
			nextAllowedCycle[KeyBind] = BoardSecondaryKeyboard.GameCycle + Game.Instance.GameSettings.KeyboardSpeed;
		}
		if (isAllowedNow || IgnoreDelayCycles)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same rules as RecordSecondaryCursorActivity, using the tertiary board's cycle and activity
	/// time.
	/// </summary>
	private bool RecordTertiaryCursorActivity(KeyBind KeyBind, bool InitialActivation, bool IgnoreDelayCycles)
	{
		if (BoardTertiaryKeyboard == null)
		{
			return false;
		}
		LastGameSecondOfTertiaryCursorActivity = Game.Instance.TotalInGameSeconds;
		if (!nextAllowedCycle.ContainsKey(KeyBind))
		{
			nextAllowedCycle[KeyBind] = BoardTertiaryKeyboard.GameCycle;
		}
		bool isAllowedNow = InitialActivation || nextAllowedCycle[KeyBind] <= BoardTertiaryKeyboard.GameCycle;
		if (isAllowedNow)
		{
			nextAllowedCycle[KeyBind] = BoardTertiaryKeyboard.GameCycle + Game.Instance.GameSettings.KeyboardSpeed;
		}
		if (isAllowedNow || IgnoreDelayCycles)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Puts the cursor at the top-left cell, row 0 and column 0.
	/// </summary>
	public void ReinitializeSecondaryCursor()
	{
		SecondaryCursorColumn = 0;
		SecondaryCursorRow = 0;
	}

	/// <summary>
	/// Holding the drag bind aims the block on the cell being left in the move direction. Holding
	/// reverse drag aims the block on the cell entered in the opposite direction, back toward where
	/// the cursor came from. The cursor then wraps around the board edges.
	/// </summary>
	private void MoveSecondaryCursor(KeyboardCursorDirection Direction)
	{
		if (BoardSecondaryKeyboard == null || BoardSecondaryKeyboard.IsGameOver)
		{
			return;
		}
		if (ActiveKeyBinds[(int)KeyBind.SecondaryBlockDrag])
		{
			SetDirectionOfBlockAtSecondaryCursor(Direction, BoardSecondaryKeyboard);
		}
		switch (Direction)
		{
		case KeyboardCursorDirection.UP:
			SecondaryCursorRow--;
			break;
		case KeyboardCursorDirection.DOWN:
			SecondaryCursorRow++;
			break;
		case KeyboardCursorDirection.LEFT:
			SecondaryCursorColumn--;
			break;
		case KeyboardCursorDirection.RIGHT:
			SecondaryCursorColumn++;
			break;
		}
		if (ActiveKeyBinds[(int)KeyBind.SecondaryBlockReverseDrag])
		{
			KeyboardCursorDirection keyboardCursorDirection = Direction;
			switch (Direction)
			{
			case KeyboardCursorDirection.UP:
				keyboardCursorDirection = KeyboardCursorDirection.DOWN;
				break;
			case KeyboardCursorDirection.DOWN:
				keyboardCursorDirection = KeyboardCursorDirection.UP;
				break;
			case KeyboardCursorDirection.LEFT:
				keyboardCursorDirection = KeyboardCursorDirection.RIGHT;
				break;
			case KeyboardCursorDirection.RIGHT:
				keyboardCursorDirection = KeyboardCursorDirection.LEFT;
				break;
			}
			SetDirectionOfBlockAtSecondaryCursor(keyboardCursorDirection, BoardSecondaryKeyboard);
		}
		// Wrapping: on a board 8 wide, column -1 becomes 7 and column 8 becomes 0.
		ConstrainSecondaryCursorPositionToGameBoard(WrapAroundOnOutOfBounds: true);
	}

	private void SetDirectionOfBlockAtSecondaryCursor(KeyboardCursorDirection Direction, GameBoard SecondaryCursorBoard)
	{
		Block blockAtRowCol = Game.Instance.GetBlockAtRowCol(SecondaryCursorBoard, SecondaryCursorRow, SecondaryCursorColumn);
		// After a hint attempt this frame, only blocks matching the board's hint colour, or any
		// block when no hint is set, are aimed.
		if (blockAtRowCol != null && (!SecondaryCursorTriedToSetHintColorThisFrame || SecondaryCursorBoard.HintColor == null || SecondaryCursorBoard.HintColor == blockAtRowCol.BlockColor))
		{
			SetBlockDirection(blockAtRowCol, Direction);
		}
	}

	/// <summary>
	/// Brings each coordinate back on the board: with wrapping, an overflow goes to the opposite
	/// edge; without it, the coordinate is clamped to the nearest edge. Does nothing without a
	/// board.
	/// </summary>
	private void ConstrainSecondaryCursorPositionToGameBoard(bool WrapAroundOnOutOfBounds)
	{
		GameBoard boardSecondaryKeyboard = BoardSecondaryKeyboard;
		if (boardSecondaryKeyboard == null)
		{
			return;
		}
		if (SecondaryCursorColumn >= boardSecondaryKeyboard.Width)
		{
			if (WrapAroundOnOutOfBounds)
			{
				SecondaryCursorColumn = 0;
			}
			else
			{
				SecondaryCursorColumn = boardSecondaryKeyboard.Width - 1;
			}
		}
		if (SecondaryCursorColumn < 0)
		{
			if (WrapAroundOnOutOfBounds)
			{
				SecondaryCursorColumn = boardSecondaryKeyboard.Width - 1;
			}
			else
			{
				SecondaryCursorColumn = 0;
			}
		}
		if (SecondaryCursorRow >= boardSecondaryKeyboard.Height)
		{
			if (WrapAroundOnOutOfBounds)
			{
				SecondaryCursorRow = 0;
			}
			else
			{
				SecondaryCursorRow = boardSecondaryKeyboard.Height - 1;
			}
		}
		if (SecondaryCursorRow < 0)
		{
			if (WrapAroundOnOutOfBounds)
			{
				SecondaryCursorRow = boardSecondaryKeyboard.Height - 1;
			}
			else
			{
				SecondaryCursorRow = 0;
			}
		}
	}

	/// <summary>
	/// Maps the bind to a cursor direction, defaulting to UP. On a shared board with an idle
	/// cursor, the mouse cell is aimed without the hint filter and no activity is recorded.
	/// Otherwise the cursor cell is aimed and the cursor marked active.
	/// </summary>
	private void HandleSecondarySetDirectionInput(KeyBind Bind)
	{
		KeyboardCursorDirection direction = KeyboardCursorDirection.UP;
		switch (Bind)
		{
		case KeyBind.SecondarySetDirectionUp:
			direction = KeyboardCursorDirection.UP;
			break;
		case KeyBind.SecondarySetDirectionDown:
			direction = KeyboardCursorDirection.DOWN;
			break;
		case KeyBind.SecondarySetDirectionLeft:
			direction = KeyboardCursorDirection.LEFT;
			break;
		case KeyBind.SecondarySetDirectionRight:
			direction = KeyboardCursorDirection.RIGHT;
			break;
		}
		if (BoardSecondaryKeyboard != null && !BoardSecondaryKeyboard.IsGameOver)
		{
			if (BoardSecondaryKeyboard == BoardMouse && !SecondaryCursorIsActive)
			{
				SetDirectionForBlockOnTile(BoardSecondaryKeyboard, LastMouseMove_NonSim_BoardRowIndex, LastMouseMove_NonSim_BoardColumnIndex, direction, RespectKeyboardHintColor: false);
				return;
			}
			SetDirectionForBlockOnTile(BoardSecondaryKeyboard, SecondaryCursorRow, SecondaryCursorColumn, direction, RespectKeyboardHintColor: true);
			RecordSecondaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true);
		}
	}

	public void ReinitializeTertiaryCursor()
	{
		TertiaryCursorColumn = 0;
		TertiaryCursorRow = 0;
	}

	/// <summary>
	/// Mirrors MoveSecondaryCursor, using the tertiary cursor, its drag binds and its board.
	/// </summary>
	private void MoveTertiaryCursor(KeyboardCursorDirection Direction)
	{
		if (BoardTertiaryKeyboard == null || BoardTertiaryKeyboard.IsGameOver)
		{
			return;
		}
		if (ActiveKeyBinds[(int)KeyBind.TertiaryBlockDrag])
		{
			SetDirectionOfBlockAtTertiaryCursor(Direction, BoardTertiaryKeyboard);
		}
		switch (Direction)
		{
		case KeyboardCursorDirection.UP:
			TertiaryCursorRow--;
			break;
		case KeyboardCursorDirection.DOWN:
			TertiaryCursorRow++;
			break;
		case KeyboardCursorDirection.LEFT:
			TertiaryCursorColumn--;
			break;
		case KeyboardCursorDirection.RIGHT:
			TertiaryCursorColumn++;
			break;
		}
		if (ActiveKeyBinds[(int)KeyBind.TertiaryBlockReverseDrag])
		{
			KeyboardCursorDirection keyboardCursorDirection = Direction;
			switch (Direction)
			{
			case KeyboardCursorDirection.UP:
				keyboardCursorDirection = KeyboardCursorDirection.DOWN;
				break;
			case KeyboardCursorDirection.DOWN:
				keyboardCursorDirection = KeyboardCursorDirection.UP;
				break;
			case KeyboardCursorDirection.LEFT:
				keyboardCursorDirection = KeyboardCursorDirection.RIGHT;
				break;
			case KeyboardCursorDirection.RIGHT:
				keyboardCursorDirection = KeyboardCursorDirection.LEFT;
				break;
			}
			SetDirectionOfBlockAtTertiaryCursor(keyboardCursorDirection, BoardTertiaryKeyboard);
		}
		ConstrainTertiaryCursorPositionToGameBoard(WrapAroundOnOutOfBounds: true);
	}

	/// <summary>
	/// Tertiary version of the hint-filtered aiming at the cursor cell.
	/// </summary>
	private void SetDirectionOfBlockAtTertiaryCursor(KeyboardCursorDirection Direction, GameBoard TertiaryCursorBoard)
	{
		Block blockAtRowCol = Game.Instance.GetBlockAtRowCol(TertiaryCursorBoard, TertiaryCursorRow, TertiaryCursorColumn);
		if (blockAtRowCol != null && (!TertiaryCursorTriedToSetHintColorThisFrame || TertiaryCursorBoard.HintColor == null || TertiaryCursorBoard.HintColor == blockAtRowCol.BlockColor))
		{
			SetBlockDirection(blockAtRowCol, Direction);
		}
	}

	/// <summary>
	/// Same wrap-or-clamp rules as the secondary version, applied to the tertiary cursor.
	/// </summary>
	private void ConstrainTertiaryCursorPositionToGameBoard(bool WrapAroundOnOutOfBounds)
	{
		GameBoard boardTertiaryKeyboard = BoardTertiaryKeyboard;
		if (boardTertiaryKeyboard == null)
		{
			return;
		}
		if (TertiaryCursorColumn >= boardTertiaryKeyboard.Width)
		{
			if (WrapAroundOnOutOfBounds)
			{
				TertiaryCursorColumn = 0;
			}
			else
			{
				TertiaryCursorColumn = boardTertiaryKeyboard.Width - 1;
			}
		}
		if (TertiaryCursorColumn < 0)
		{
			if (WrapAroundOnOutOfBounds)
			{
				TertiaryCursorColumn = boardTertiaryKeyboard.Width - 1;
			}
			else
			{
				TertiaryCursorColumn = 0;
			}
		}
		if (TertiaryCursorRow >= boardTertiaryKeyboard.Height)
		{
			if (WrapAroundOnOutOfBounds)
			{
				TertiaryCursorRow = 0;
			}
			else
			{
				TertiaryCursorRow = boardTertiaryKeyboard.Height - 1;
			}
		}
		if (TertiaryCursorRow < 0)
		{
			if (WrapAroundOnOutOfBounds)
			{
				TertiaryCursorRow = boardTertiaryKeyboard.Height - 1;
			}
			else
			{
				TertiaryCursorRow = 0;
			}
		}
	}

	/// <summary>
	/// Tertiary counterpart of HandleSecondarySetDirectionInput. It passes
	/// CheckTertiaryInsteadOfSecondary so the tertiary hint flag is the one consulted.
	/// </summary>
	private void HandleTertiarySetDirectionInput(KeyBind Bind)
	{
		KeyboardCursorDirection direction = KeyboardCursorDirection.UP;
		switch (Bind)
		{
		case KeyBind.TertiarySetDirectionUp:
			direction = KeyboardCursorDirection.UP;
			break;
		case KeyBind.TertiarySetDirectionDown:
			direction = KeyboardCursorDirection.DOWN;
			break;
		case KeyBind.TertiarySetDirectionLeft:
			direction = KeyboardCursorDirection.LEFT;
			break;
		case KeyBind.TertiarySetDirectionRight:
			direction = KeyboardCursorDirection.RIGHT;
			break;
		}
		if (BoardTertiaryKeyboard != null && !BoardTertiaryKeyboard.IsGameOver)
		{
			if (BoardTertiaryKeyboard == BoardMouse && !TertiaryCursorIsActive)
			{
				SetDirectionForBlockOnTile(BoardTertiaryKeyboard, LastMouseMove_NonSim_BoardRowIndex, LastMouseMove_NonSim_BoardColumnIndex, direction, RespectKeyboardHintColor: false, CheckTertiaryInsteadOfSecondary: true);
				return;
			}
			SetDirectionForBlockOnTile(BoardTertiaryKeyboard, TertiaryCursorRow, TertiaryCursorColumn, direction, RespectKeyboardHintColor: true, CheckTertiaryInsteadOfSecondary: true);
			RecordTertiaryCursorActivity(Bind, InitialActivation: true, IgnoreDelayCycles: true);
		}
	}

	/// <summary>
	/// Off-board coordinates or a null board do nothing; otherwise the tile handles the block
	/// lookup.
	/// </summary>
	private void SetDirectionForBlockOnTile(GameBoard Board, int Row, int Column, KeyboardCursorDirection Direction, bool RespectKeyboardHintColor, bool CheckTertiaryInsteadOfSecondary = false)
	{
		if (Board != null)
		{
			GameBoardTile tileAtRowCol = Game.Instance.GetTileAtRowCol(Board, Row, Column);
			if (tileAtRowCol != null)
			{
				SetDirectionForBlockOnTile(tileAtRowCol, Direction, RespectKeyboardHintColor, CheckTertiaryInsteadOfSecondary);
			}
		}
	}

	/// <summary>
	/// Prefers the block that claimed the tile, falling back to the block found at the tile's row
	/// and column. The hint filter applies only when RespectKeyboardHintColor is set and the chosen
	/// cursor tried to set a hint this frame.
	/// </summary>
	private void SetDirectionForBlockOnTile(GameBoardTile Tile, KeyboardCursorDirection Direction, bool RespectKeyboardHintColor, bool CheckTertiaryInsteadOfSecondary = false)
	{
		Block block = ((Tile.ClaimedBlock != null) ? Tile.ClaimedBlock : Game.Instance.GetBlockAtRowCol(Tile.Board, Tile.Row, Tile.Col));
		bool cursorTriedToSetHintColor = (CheckTertiaryInsteadOfSecondary ? TertiaryCursorTriedToSetHintColorThisFrame : SecondaryCursorTriedToSetHintColorThisFrame);
		if (block != null && (!RespectKeyboardHintColor || !cursorTriedToSetHintColor || block.Board == null || block.Board.HintColor == null || block.Board.HintColor == block.BlockColor))
		{
			SetBlockDirection(block, Direction);
		}
	}

	/// <summary>
	/// The sound plays only when the locked block differs from the last one. The shake starts only
	/// when the block is not already shaking.
	/// </summary>
	private void PlayBlockDirectionLockedSound(Block B)
	{
		if (LastDirectionLockedBlock != B)
		{
			LastDirectionLockedBlock = B;
			Game.Instance.PlaySound("LockBlock");
		}
		if (B.OverlayShaker == null)
		{
			B.OverlayShaker = new Shaker(29, 2);
		}
	}

	/// <summary>
	/// Single-direction blocks take the keyboard direction directly. Two-way blocks switch to
	/// UpDown or LeftRight by axis. A locked block only gets the lock feedback unless
	/// AllowSetIfDirectionLocked is set.
	/// </summary>
	private void SetBlockDirection(Block Block, KeyboardCursorDirection Direction, bool AllowSetIfDirectionLocked = false)
	{
		if (Block.IsDirectionLocked && !AllowSetIfDirectionLocked)
		{
			PlayBlockDirectionLockedSound(Block);
			return;
		}
		switch (Block.Direction)
		{
		case BlockDirection.Up:
		case BlockDirection.Down:
		case BlockDirection.Left:
		case BlockDirection.Right:
			switch (Direction)
			{
			case KeyboardCursorDirection.UP:
				Block.SetDirection(BlockDirection.Up);
				break;
			case KeyboardCursorDirection.RIGHT:
				Block.SetDirection(BlockDirection.Right);
				break;
			case KeyboardCursorDirection.DOWN:
				Block.SetDirection(BlockDirection.Down);
				break;
			case KeyboardCursorDirection.LEFT:
				Block.SetDirection(BlockDirection.Left);
				break;
			}
			break;
		case BlockDirection.UpDown:
		case BlockDirection.LeftRight:
			switch (Direction)
			{
			case KeyboardCursorDirection.UP:
			case KeyboardCursorDirection.DOWN:
				Block.SetDirection(BlockDirection.UpDown);
				break;
			case KeyboardCursorDirection.RIGHT:
			case KeyboardCursorDirection.LEFT:
				Block.SetDirection(BlockDirection.LeftRight);
				break;
			}
			break;
		}
	}

	private enum KeyboardCursorDirection
	{
		UP,
		DOWN,
		LEFT,
		RIGHT
	}
}
