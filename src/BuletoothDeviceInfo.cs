/*
 * Holds a Bluetooth device's name and address as two public strings.
 */
using UnityEngine;

public class BuletoothDeviceInfo 
{
    public string deviceName;
    public string deviceAddress;
}
