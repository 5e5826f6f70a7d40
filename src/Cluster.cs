/*
 * Node of a binary cluster tree: a leaf holds one data item, and an inner node links two children
 * and has a parent, a position and the distance at which its children were merged.
 */
using UnityEngine;

public class Cluster<T>
{
	public int identifier;

	public float x, y, z;

	public float distanceBetweenChildren;

	public Cluster<T> firstChild, secondChild; // sont null si distanceBetweenChildren < 0

	public Cluster<T> parent;

	public int activeDescendantLeavesCounter; // nb of leaves flaged as active among the leaves of this cluster

	public T data;

	public Cluster(int ident,
	               float xPos, float yPos, float zPos, float d,
	               Cluster<T> child1 = null, Cluster<T> child2 = null) {
		identifier = ident;
		x = xPos;
		y = yPos;
		z = zPos;
		distanceBetweenChildren = d;
		parent = null;
		firstChild = child1;
		secondChild = child2;
		activeDescendantLeavesCounter = 0;
	}

	public void SetParent(Cluster<T> n) {
		parent = n;
	}

	/// <summary>
	/// Throws on a root, whose parent is null; the sibling is found by comparing identifiers with
	/// the parent's first child.
	/// </summary>
	public Cluster<T> GetSibling() {
		Cluster<T> fc = parent.firstChild;

		if (identifier == fc.identifier) {
			return parent.secondChild;
		} else {
			return fc;
		}
	}

	public bool IsLeaf() {
		return distanceBetweenChildren < 0;
	}

	public bool IsRoot() {
		return (parent == null);
	}
}
