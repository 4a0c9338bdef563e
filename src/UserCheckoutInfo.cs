/*
 * Holds a role id and a role, both as strings.
 */
using UnityEngine;

[SerializeField]
public class UserCheckoutInfo
{
    //角色ID
    public string roleId;
    //当前角色
    public string role;
}
