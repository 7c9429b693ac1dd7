/*
 * Serializable holder of one Node; copying shares that Node.
 */
using System;
using UnityEngine;

[Serializable]
public class Neighbour{
	public Node node;
	public Neighbour(Node n){
		node = n;
	}
	public Neighbour(Neighbour n){
		node = n.node;
	}
}
