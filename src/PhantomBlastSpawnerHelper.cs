/*
 * A plain holder for three inspector-set values: a transform plus helperInt and helperFloat, both
 * of them ints.
 */
using UnityEngine;

public class PhantomBlastSpawnerHelper : MonoBehaviour 
{
	public Transform helperTrans;
	public int helperInt;
	public int helperFloat;
}
