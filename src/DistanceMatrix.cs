/*
 * Holds up to 2n - 1 points in parallel arrays together with a square distance table, and supports
 * the closest-pair search, removal and insertion that agglomerative clustering needs. Live items
 * occupy slots 0 to count - 1. A removal shifts later slots down and an insertion appends, so slot
 * numbers change, while identifiers keeps the caller's id for each slot. The constructor fills
 * everything synchronously.
 */
using UnityEngine;
using System;
using System.Threading;

public class DistanceMatrix
{
	public int[] identifiers;

	public bool[] enabled;

	public float[] xs;
	public float[] ys;
	public float[] zs;

	public float minDist = float.MaxValue;
	public float[][] dMatrix;
	Thread computingThread;

	public int count, maxCount;
	/// <summary>
	/// The min-index searches return this same array and overwrite it on each call, so callers must
	/// copy its values before searching again.
	/// </summary>
	public int[] minDistIndices = new int[2] {-1, -1};

	public bool setupDone = false;

	public DistanceMatrix(float[] pts_x, float[] pts_y, float[] pts_z) {
		ComputeAll(pts_x, pts_y, pts_z);
	}

	public override string ToString() {
		string str = "";
		for (int i = 0; i < maxCount; i++) {
			for (int j = 0; j < maxCount; j++) {
				str += dMatrix[i][j].ToString() + "\t\t";
			}
			str += "\n";
		}
		return str;
	}

	public float EuclideanDistance(int pIdx, int qIdx) {
		float distance = (float) System.Math.Sqrt( (xs[qIdx] - xs[pIdx]) * (xs[qIdx] - xs[pIdx]) +
		                                           (ys[qIdx] - ys[pIdx]) * (ys[qIdx] - ys[pIdx]) +
		                                           (zs[qIdx] - zs[pIdx]) * (zs[qIdx] - zs[pIdx]) );
		return distance;
	}

	/// <summary>
	/// Fills the table on the thread started by ComputeAllThreaded, using the arrays that method
	/// has already sized and copied; setupDone becomes true when it ends.
	/// </summary>
	void ComputeAllWorker() {
		for (int j = 0; j < maxCount; j++) {
			identifiers[j] = -1; // -1 <=> unused
			dMatrix[j] = new float[maxCount];
		}

		for (int i = 0; i < count; i++) {
			enabled[i] = true;
			identifiers[i] = i;
			for (int j = 0; j < count; j++) {
				dMatrix[i][j] = 0;

				if (i != j) {
					dMatrix[i][j] = EuclideanDistance(i, j);

					if (dMatrix[i][j] < minDist) {
						minDist = dMatrix[i][j];
						minDistIndices = new int[2] { i, j };
					}
				}
			}
		}
		setupDone = true;
	}

	public void ComputeAll(float[] pts_x, float[] pts_y, float[] pts_z) {
		if (pts_x.Length != pts_y.Length || pts_x.Length != pts_z.Length) {
			Debug.LogError("Error in DistanceMatrix.ComputeAll: xs ys and zs don't have the same size");
			return;
		}

		count = pts_x.Length;
		// Leaves room for the n starting points plus the n - 1 merged points added later; an empty
		// input gives -1, and the allocation throws.
		maxCount = count * 2 - 1;

		identifiers = new int[maxCount];
		enabled = new bool[maxCount];

		xs = new float[maxCount];
		ys = new float[maxCount];
		zs = new float[maxCount];
		Array.Copy(pts_x, xs, count);
		Array.Copy(pts_y, ys, count);
		Array.Copy(pts_z, zs, count);

		dMatrix = new float[maxCount][];
		
		for (int j = 0; j < maxCount; j++) {
			identifiers[j] = -1; // -1 <=> unused
			dMatrix[j] = new float[maxCount];
		}

		for (int i = 0; i < count; i++) {
			enabled[i] = true;
			identifiers[i] = i;
			for (int j = 0; j < count; j++) {
				dMatrix[i][j] = 0;

				if (i != j) {
					dMatrix[i][j] = EuclideanDistance(i, j);

					// minDist is not reset in this method, so a pair is recorded only when it
					// beats the value already held.
					if (dMatrix[i][j] < minDist) {
						minDist = dMatrix[i][j];
						minDistIndices[0] = i;
						minDistIndices[1] = j;
					}
				}
			}
		}
	}

	public void ComputeAllThreaded(float[] pts_x, float[] pts_y, float[] pts_z) {
		computingThread = new System.Threading.Thread(ComputeAllWorker);

		if (pts_x.Length != pts_y.Length || pts_x.Length != pts_z.Length) {
			Debug.LogError("Error in DistanceMatrix.ComputeAll: xs ys and zs don't have the same size");
			return;
		}

		count = pts_x.Length;
		maxCount = count * 2 - 1;

		identifiers = new int[maxCount];
		enabled = new bool[maxCount];

		xs = new float[maxCount];
		ys = new float[maxCount];
		zs = new float[maxCount];
		Array.Copy(pts_x, xs, count);
		Array.Copy(pts_y, ys, count);
		Array.Copy(pts_z, zs, count);

		dMatrix = new float[maxCount][];

		if (!computingThread.IsAlive) {
			computingThread.Start();
		}
	}

	public float GetMatrixDist(int aIdx, int bIdx) {
		return dMatrix[aIdx][bIdx];
	}

	/// <summary>
	/// Measures from the stored positions, not from the table.
	/// </summary>
	public float GetDist(int aIdx, int bIdx) {
		return EuclideanDistance(aIdx, bIdx);
	}

	public int[] ComputeMinDistIndicesFromMatrix() {
		// Pairs at or beyond this starting value are never chosen, and then both indices stay -1.
		minDist = 9.999999e+6f;
		minDistIndices[0] = -1;
		minDistIndices[1] = -1;

		for (int i = 1; i < count; i++) {
			for (int j = 0; j < i; j++) {
				if (i != j) {
					float d0 = dMatrix[i][j];
					if (d0 < minDist) {
						minDist = d0;
						minDistIndices[0] = i;
						minDistIndices[1] = j;
					}
				}
			}
		}

		return minDistIndices;
	}

	public int[] ComputeMinDistIndices() {
		minDist = float.MaxValue;
		minDistIndices[0] = -1;
		minDistIndices[1] = -1;

		// Scans only j < i, so the first index returned is the larger one; with fewer than two
		// items both stay -1.
		for (int i = 1; i < count; i++)
		{
			for (int j = 0; j < i; j++)
			{
				if (i != j)
				{
					float d0 = GetDist(i, j);
					if (d0 < minDist)
					{
						minDist = d0;
						minDistIndices[0] = i;
						minDistIndices[1] = j;
					}
				}
			}
		}

		return minDistIndices;
	}

	/// <summary>
	/// Example with count 4 and idx 1: rows 2 and 3 move into slots 1 and 2, then within each row
	/// columns 2 and 3 move into columns 1 and 2, and count drops to 3.
	/// </summary>
	public void DeleteItem(int idx) {

		// the arrays are descending from beginning to idx
		for (int i = idx; i < count - 1; i++) {
			identifiers[i] = identifiers[i + 1];
			enabled[i] = enabled[i + 1];
			xs[i] = xs[i + 1];
			ys[i] = ys[i + 1];
			zs[i] = zs[i + 1];
			dMatrix[i] = dMatrix[i + 1];
		}

		// become idx column are descendant
		for (int i = 0; i < count - 1; i++) {
			for (int j = idx; j < count - 1; j++) {
				dMatrix[i][j] = dMatrix[i][j + 1];
			}
		}

		count--;
	}

	public void AddItem(int ident, float x, float y, float z) {
		// Because maxCount is 2n - 1 and each clustering step removes two items before adding one,
		// count stays at most n during clustering.
		if (count + 1 >= maxCount) {
			Debug.LogError("cannot add item, maxCount reached");
			return;
		}

		identifiers[count] = ident;
		enabled[count] = true;
		xs[count] = x;
		ys[count] = y;
		zs[count] = z;

		// Fills the new row and column with distances from the stored positions to every existing
		// slot.
		for (int i = 0; i < count; i++) {
			if (i != count) {
				dMatrix[count][i] = EuclideanDistance(count, i);
			}
			else {
				dMatrix[count][i] = 0; // the last one is the added one
			}
		}

		for (int i = 0; i < count; i++) {
			dMatrix[i][count] = EuclideanDistance(i, count);
		}

		count++;
	}
}
