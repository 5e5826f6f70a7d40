/*
 * Computes top-left-anchored positions for items laid out row by row in a fixed number of columns.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GridUtils
{
    public class GridParameters
    {
        public Vector2 cellSize;
        public Vector2 spacing;
        public int columnCount;
        public Vector4 padding;
        public int rowCount;

        public GridParameters(Vector2 pCellSize, Vector2 pSpacing, int pColumnCount, Vector4 pPadding, int pRowCount = -1)
        {
            cellSize = pCellSize;
            spacing = pSpacing;
            columnCount = pColumnCount;
            padding = pPadding;
            rowCount = pRowCount;
        }
    }

    // Positions ancrées en haut à gauche, ligne par ligne ; padding.y est le décalage vertical de la première ligne.
    public static List<Vector2> GetPositionForItems(int pCount, GridParameters pParams)
    {
        List<Vector2> lPositions = new List<Vector2>();
        // With 3 columns, cell (100,50), spacing (10,5) and padding (20,-30), item 4 is column 1,
        // row 1, at (20+110, -30-55) = (130,-85). columnCount must be non-zero.
        for (int i = 0; i < pCount; i++)
        {
            int lColumn = i % pParams.columnCount;
            int lRow = i / pParams.columnCount;
            lPositions.Add(new Vector2(pParams.padding.x + lColumn * (pParams.cellSize.x + pParams.spacing.x),
                                       pParams.padding.y - lRow * (pParams.cellSize.y + pParams.spacing.y)));
        }
        return lPositions;
    }
}
