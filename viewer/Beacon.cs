/*
 * Holds one beacon reading parsed from JSON: an address, distance, transmit power and RSSI, each
 * read from the key named by a constant. Both constructors set defaults (empty address, distance
 * -1, zeros) before parsing and swallow any exception. A failed parse therefore keeps the
 * defaults, or the fields read before the failure. DebugPrint writes the values to the Unity log.
 */
using SimpleJSON;
using UnityEngine;

public class Beacon
{
    public const string AddressMacNode = "address";
    public const string DistanceNode = "distance";
    public const string TxPowerNode = "txPower";
    public const string RssiNode = "rssi";

    public Beacon(string rawData)
    {
        // These defaults mark an unread beacon, and BeaconsFactory drops any beacon whose address
        // is still empty.
        AddressMac = string.Empty;
        Distance = -1.0f;
        TxPower = 0;
        Rssi = 0;
        try
        {
            JSONNode jsonNode = JSON.Parse(rawData);
            AddressMac = jsonNode[AddressMacNode].Value;
            Distance = jsonNode[DistanceNode].AsFloat;
            TxPower = jsonNode[TxPowerNode].AsInt;
            Rssi = jsonNode[RssiNode].AsInt;
        }
        catch
        {}
    }

    /// <summary>
    /// Works like the string constructor, but takes a node already taken from a parsed array.
    /// </summary>
    public Beacon(JSONNode node)
    {
        AddressMac = string.Empty;
        Distance = -1.0f;
        TxPower = 0;
        Rssi = 0;

        try
        {
            AddressMac = node[AddressMacNode].Value;
            Distance = node[DistanceNode].AsFloat;
            TxPower = node[TxPowerNode].AsInt;
            Rssi = node[RssiNode].AsInt;
        }
        catch
        { }
    }

    public string AddressMac
    {
        get;
        private set;
    }

    public float Distance
    {
        get;
        private set;
    }

    public int TxPower
    {
        get;
        private set;
    }

    public int Rssi
    {
        get;
        private set;
    }

    public void DebugPrint()
    {
        string s = string.Empty;
		try
		{
        	s = string.Format("Address: '{0}'\nTxPower: '{1}'\nRssi: '{2}'\nDistance: '{3}'", AddressMac, TxPower, Rssi, Distance);
		}
		catch(System.Exception e)
		{
			s = e.Message;
		}

        Debug.Log(s);
    }
}
