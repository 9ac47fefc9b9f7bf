/*
 * Singleton component that holds a list of bundle names.
 */
using UnityEngine;
using System.Collections.Generic;
public class BundleTrackGeneratorData : ManagerSingleton<BundleTrackGeneratorData> 
{
	public List<string> BundlesNames = new List<string>();
}
