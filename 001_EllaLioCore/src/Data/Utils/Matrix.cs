/*
 * Copies one row of a two-dimensional string array into a new one-dimensional array.
 */
namespace EllaLio.Core.Data.Utils;

public static class Matrix
{
	public static string[] GetRow(string[,] matrix, int row)
	{
		var extravalues = new string[] { };
		// A null matrix, or a row at or beyond the row count, gives an empty array: for a 2×3
		// matrix, row 1 gives its three cells and row 2 gives an empty array.
		if (matrix != null && row < matrix.GetLength(0))
		{
			var extravaluesList = new string[matrix.GetLength(1)];
			for (var j = 0; j < matrix.GetLength(1); j++)
			{
				extravaluesList[j] = matrix[row, j];
			}
			extravalues = extravaluesList;
		}
		return extravalues;
	}
}
