/*
 * Adds level, song and course ids, a url, and pass and grade strings to CertificateInfo's fields.
 */
using UnityEngine;

[SerializeField]
public class RetrunCertificateInfo : CertificateInfo
{
    public int upLevelId;
    public int songId;
    public string url;
    public string isPass;
    public string gradeName;
    public int courseId;
}
