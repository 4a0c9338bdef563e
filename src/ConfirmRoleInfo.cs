/*
 * Holds one role entry, with costMoney as a string and the lock, display and type values as int
 * codes.
 */
using UnityEngine;

[SerializeField]
public class ConfirmRoleInfo
{
    //角色编号
    public int id { get; set; }
    //角色名称
    public string name { get; set; }
    //角色图片名称
    public string photo { get; set; }
    //外置角色大框图片名称
    public string photoDisplay { get; set; }
    //是否上锁
    public int isLock { get; set; }
    //是否在当前界面呈现
    public int statues { get; set; }
    //购买价格
    public string costMoney { get; set; }
    //类型编号
    public int type { get; set; }


    /// <summary>
    /// Resets all eight properties in reverse order of declaration. Ints become -1 and strings
    /// become empty, so -1 marks an id or code that has not been filled in.
    /// </summary>
    public void Init()
    {
        type = -1;
        costMoney = string.Empty;
        statues = -1;
        isLock = -1;
        photoDisplay = string.Empty;
        photo = string.Empty;
        name = string.Empty;
        id = -1;
    }
}
