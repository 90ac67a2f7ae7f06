/*
 * Logs the name of every object that collides with this one.
 */
using UnityEngine;

public class test : MonoBehaviour 
{
	void OnCollisionEnter(Collision other)
	{
		print("Entered: " +  other.gameObject.name);
	}
}
