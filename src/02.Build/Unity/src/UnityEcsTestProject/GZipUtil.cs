/*
 * Makes the GZip plugin's static compress and uncompress calls available under the GZipUtil name.
 */
using UnityEngine;

public class GZipUtil : GZipUtilPlugin
{

}
