/*
 * An empty MonoBehaviour with only an empty public constructor and no behavior.
 */
using UnityEngine;
using System.Xml.Serialization;


public class PayPluginManager : MonoBehaviour
{
	public PayPluginManager()
	{
	}
}
