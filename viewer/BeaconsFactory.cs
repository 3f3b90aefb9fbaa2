/*
 * Parses a JSON array into Beacon objects and keeps only those with a non-empty address. Any
 * exception stops the loop, and the beacons collected so far are returned.
 */
using System.Collections.Generic;
using UnityEngine;

using SimpleJSON;

public class BeaconsFactory
{
    public BeaconsFactory()
    {}

    public List<Beacon> Build(string rawData)
    {
        
        Beacon b;
        List<Beacon> result = new List<Beacon>();
		try
		{
            Debug.Log("BeaconsFactory::Build::GetArray->start");

        JSONArray array = JSONNode.Parse(rawData).AsArray;

        Debug.Log("BeaconsFactory::Build::GetArray->done");


        foreach (JSONNode node in array)
        {
            b = new Beacon(node);
                if (b.AddressMac.Length > 0)
                {
            result.Add(b);
        }
            // Every beacon is logged, whether it was kept or not.
            b.DebugPrint();
        }
        }
		catch
		{}
				
        return result;
    }

}
