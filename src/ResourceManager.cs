/*
 * Singleton component whose single instance comes from the SingletonGameobject base.
 */
using UnityEngine;

public class ResourceManager : Zentazo.SingletonGameobject<ResourceManager>
{
}
