/*
 * A single cell of the game board grid: it holds its column and row, its position in simulation
 * and display units, a wall flag and links to its four neighbours, and it draws its own background
 * square. The constructor stores the board and grid position and loads the shared grid images the
 * first time any tile is built. RecalculateAdjacencies must run after the board's Tiles array is
 * filled, since it sets the coordinates from Col and Row and reads neighbours out of that array.
 * Render draws the checkerboard square, and RenderOverlay adds a white additive flash.
 */
using System;
using UnityEngine;

public class GameBoardTile
{
    public  int Row;

    public  int Col;

    /// <summary>
    /// Position in simulation units; SetX and SetY keep the matching display value in step by
    /// dividing by Configuration.SimScale.
    /// </summary>
    public  int XSim;

    public  int YSim;

    public  int XDisp;

    public  int YDisp;

    public  bool IsWall;

    /// <summary>
    /// Strength of the additive white flash drawn by RenderOverlay; zero or less draws nothing.
    /// </summary>
    public  float WhiteOverlayAlpha;

    public  GameBoardTile TileBelow;

    public  GameBoardTile TileAbove;

    public  GameBoardTile TileToLeft;

    public  GameBoardTile TileToRight;

    public  Block ClaimedBlock;

    public  GameBoard Board;

    /// <summary>
    /// These images are static, so every tile shares one copy, loaded by the first constructor that
    /// finds it null.
    /// </summary>
    public  static GameImage gridImageWhite= null;

    public  static GameImage gridImageLight=   null;

    public  static GameImage gridImageDark=   null;

    public  static GameImage gridHighlight  = null;

    public static GameImage gridHighlightDark  = null;

	public GameBoardTile(GameBoard Board, int Col, int Row)
	{
		 this.Board = Board;
		 this.Row = Row;
		 this.Col = Col;

	    if(gridImageWhite == null){
	    	
        	gridImageWhite = Game.Instance.GetGameImage("Misc/GridWhite");
	    }

		 if (gridImageLight == null)
		 {
		     gridImageLight = Game.Instance.GetGameImage("Misc/GridLight");
		 }

		 if (gridImageDark == null)
		 {
		     gridImageDark = Game.Instance.GetGameImage("Misc/GridDark");
		 }
		 
	}

    public void SetX(int X_Sim)
    {
         this.XSim = X_Sim;
         // Integer division truncates: with a scale of 100, an XSim of 250 gives an XDisp of 2.
         XDisp = this.XSim / Configuration.SimScale;
    }

    public void SetY(int Y_Sim)
    {
         YSim = Y_Sim;
    	 YDisp = this.YSim / Configuration.SimScale;
    }

    

    public void RecalculateAdjacencies()
    {

        // Position comes from the grid indices, so column 3 starts at 3 × BlockSizeSim.
        SetX(Col*Configuration.BlockSizeSim);
        SetY(Row*Configuration.BlockSizeSim);

        // Only links that are still null get filled. A tile on an edge keeps a null link on that
        // side. Tiles are indexed [Col, Row], and row 0 has no tile above it.
        if (TileAbove == null && Row > 0)
        {
        	TileAbove = Board.Tiles[Col, Row - 1];
        }
        if (TileToLeft == null && Col > 0)
        {
        	TileToLeft = Board.Tiles[Col - 1, Row];
        }
        if (TileToRight == null && Col < Board.Width - 1)
        {
        	TileToRight = Board.Tiles[Col + 1, Row];
        }
        if (TileBelow == null && Row < Board.Height - 1)
        {
        	TileBelow = Board.Tiles[Col, Row + 1];
        }

    }

    
    public void Render(UnityRenderer R, bool IsForUnderBlockOverlay)
    {
        if (!IsWall)
        {
            // The image is drawn from its centre, so half a block is added to the tile's corner.
            var X_Display = XDisp + Configuration.BlockHalfSizeDisp - 1;
            var Y_Display = YDisp + Configuration.BlockHalfSizeDisp - 1;
            
            Color color = Board.GridColor;

            if (IsForUnderBlockOverlay)
            {
                // In the under-block pass, only the column set to receive the next block is drawn.
                // That happens only when the game is not over, the mode is neither Zen nor Puzzle,
                // and difficulty data exists. In every other case the method returns without
                // drawing.
                var showOverlay = !Board.IsGameOver &&
                                  Board.NextBlockAddColumn == Col
                                  && !Board.GameStyles.Contains(GameStyle.Zen) 
                                  && !Board.GameStyles.Contains(GameStyle.Puzzle)
                                  && Board.ActionDifficultyData != null;

                if (showOverlay)
                {
                    // Intensity is the counter divided by 1.4 block intervals, clamped to 0..1.
                    // For example, a counter of 70 with an interval of 100 gives 0.5. Solitaire
                    // forces it to 0.
                    var intensity = Board.NextBlockCounter / (Board.ActionDifficultyData.GetBlockInterval(Board) * 1.4f);
                    if (intensity < 0) intensity = 0;
                    if (intensity > 1) intensity = 1;

                    if (Board.GameStyles.Contains(GameStyle.Solitaire)) intensity = 0;

                    // Boards driven by the secondary keyboard, the tertiary keyboard or the mouse
                    // shift from yellow (intensity 0) toward white. All other boards shift from
                    // red toward white.
                    if (Board == InputHandling.Instance.BoardSecondaryKeyboard ||
                        Board == InputHandling.Instance.BoardTertiaryKeyboard ||
                        Board == InputHandling.Instance.BoardMouse)
                    {
                        color = new Color(1.0f, 1.0f, intensity);
                    }
                    else
                    {
                        color = new Color(1.0f, intensity, intensity);
                    }
                }
                else
                {
                    return;
                }
            }

            // A square is dark when exactly one of Row and Col is odd. So (row 1, col 0) is dark
            // and (row 1, col 1) is light, which gives the checkerboard.
            var betweenEven = (Row % 2 != 0 && Col % 2 == 0);
            var betweenOdd = (Row % 2 == 0 && Col % 2 != 0);
            var colorDark = (betweenEven || betweenOdd);

            R.DrawImageFromCenterPossiblyScaledFromBase(colorDark ? gridImageDark : gridImageLight,
                X_Display, Y_Display, color, ShaderType.Normal);
        }
      
    }

    public void RenderOverlay(UnityRenderer R)
    {
        var X_Display = XDisp + Configuration.BlockHalfSizeDisp - 1;
        var Y_Display = YDisp + Configuration.BlockHalfSizeDisp - 1;
        if (WhiteOverlayAlpha > 0)
        {
            R.DrawImageFromCenterPossiblyScaledFromBase(gridImageWhite,
                X_Display, Y_Display, new Color(1, 1, 1, WhiteOverlayAlpha), ShaderType.Additive);
        }
    }
}
