/*
 * Returns the hardware addresses of the machine's Ethernet interfaces as colon-separated uppercase
 * hex strings, skipping every other interface type.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net.NetworkInformation;

public class NetUtil
{
	public static string[] ShowNetworkInterfaces ()
	{
		NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces ();
		int count = 0;
		string[] addresses = new string[networkInterfaces.Length];
		foreach (NetworkInterface networkInterface in networkInterfaces) {
			PhysicalAddress macAddress = networkInterface.GetPhysicalAddress ();
			byte[] macAddressBytes = macAddress.GetAddressBytes ();
			string hardwareAddress = null;
			// Create string containing MAC address
			// Note: MAC address is stored in network order

			if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet) {
				continue;
			}

			for (int i = 0; i < macAddressBytes.Length; i++) {
				// Each byte becomes two hex digits, so a six-byte address gives six pairs joined
				// by five colons; an interface with no address bytes yields null.
				hardwareAddress += string.Format ("{0}", macAddressBytes [i].ToString ("X2"));
				if (i != macAddressBytes.Length - 1) {
					hardwareAddress += ":";
				}
			}
			addresses [count++] = hardwareAddress;
		}
		// The array was sized for all interfaces, so trimming it to count drops the slots left
		// unused by skipped ones.
		System.Array.Resize (ref addresses, count);
		return addresses;
	}
}
