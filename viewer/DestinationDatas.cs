/*
 * Unity component that tags a GameObject with a destination Id, which stays -1 until assigned.
 */
using UnityEngine;

public class DestinationDatas : MonoBehaviour
{
	public int Id = -1;
}
