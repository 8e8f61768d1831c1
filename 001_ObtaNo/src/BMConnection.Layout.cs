using UnityEngine;
using ObtaNo;
using ObtaNo.Devices;

/// <summary>
/// BMConnection's side of the controller layout and the devices panel.
/// </summary>
public partial class BMConnection
{
}
