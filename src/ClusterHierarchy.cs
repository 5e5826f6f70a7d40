/*
 * Builds a binary cluster tree bottom-up from the points in a DistanceMatrix by repeatedly merging
 * the closest pair, and keeps every node in one flat array. Leaves take slots 0 to n-1 and each
 * merge appends a new node, so the root ends up in the last slot. The constructor only sizes the
 * array; BuildFromDistanceMatrixAndDataArray must run as a coroutine to fill it, and isDone is set
 * once the data items are attached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void CompletionPercentageDisplayer(float pPercentage);

public class ClusterHierarchy<T>
{
	public Cluster<T>[] nodes;

	public int currentNumberOfNodes;
	public bool isDone = false;

	public ClusterHierarchy(T[] dataArray)
	{
		isDone = false;
		// n leaves and n - 1 merges give 2n - 1 nodes; for 4 items that is 7.
		nodes = new Cluster<T>[dataArray.Length * 2 - 1];
		currentNumberOfNodes = 0;
	}

	public void ResetClustersStates()
	{
		// Assumes a finished build, since a slot that is still null would throw here.
		for (int i = 0; i < nodes.Length; i++)
		{
			nodes[i].activeDescendantLeavesCounter = 0;
		}
	}
	
	// CompletionPercentageDisplayer is used to monitor the processing time. It can be ignored.
	public IEnumerator BuildFromDistanceMatrixAndDataArray(DistanceMatrix dm, T[] dataArray, CompletionPercentageDisplayer displayer = null) {
		// distanceMatrix　dm の距離は distanceBetweenChildren に相当

		//add leaves
		for (int i = 0; i < dm.count; i++) {
			nodes[i] = new Cluster<T>(i,
			                          dm.xs[i], dm.ys[i], dm.zs[i],
			                          -1, // distance < 0 <=> leaf
			                          null, null); //children == null
		}
		yield return null;

		float minDist = float.MaxValue;

		currentNumberOfNodes = dm.count;

		while (dm.count > 1) {
			int[] minDistIndices = dm.ComputeMinDistIndices();
			int minIndex0 = minDistIndices[0];
			int minIndex1 = minDistIndices[1];

			minDist = dm.GetDist(minIndex0, minIndex1);

			//add new cluster
			float newNodeX = (dm.xs[minIndex0] + dm.xs[minIndex1]) * 0.5f; //merge choisi
			float newNodeY = (dm.ys[minIndex0] + dm.ys[minIndex1]) * 0.5f;
			float newNodeZ = (dm.zs[minIndex0] + dm.zs[minIndex1]) * 0.5f;
			// The new node's identifier is also its index in nodes, and dm.identifiers maps matrix
			// slots back to these indices.
			var newNodeIdent = currentNumberOfNodes;

			var cluster0 = nodes[dm.identifiers[minIndex0]];
			var cluster1 = nodes[dm.identifiers[minIndex1]];
			nodes[currentNumberOfNodes] = new Cluster<T>(newNodeIdent,
			                                             newNodeX, newNodeY, newNodeZ,
			                                             minDist,
			                                             cluster0, cluster1);

			cluster0.SetParent(nodes[currentNumberOfNodes]);
			cluster1.SetParent(nodes[currentNumberOfNodes]);

			// When a pair is found, ComputeMinDistIndices returns the larger slot first, so
			// deleting minIndex0 first leaves minIndex1 pointing at the same item.
			dm.DeleteItem(minIndex0);
			dm.DeleteItem(minIndex1);
			dm.AddItem(newNodeIdent, newNodeX, newNodeY, newNodeZ);

			currentNumberOfNodes++;

			if (displayer != null) {
				// Gives the fraction of merges done: with 5 items nodes.Length is 9, so after the
				// first merge (6 - 5) / (9 - 5) gives 0.25.
				displayer((float) (currentNumberOfNodes - dataArray.Length) / (float) (nodes.Length - dataArray.Length));
			}
			yield return null;
		}

		for (int i = 0; i < dataArray.Length; i++)
		{
			nodes[i].data = dataArray[i];
		}

		isDone = true;
		yield break;
	}
}
