/// <summary>
/// Android permissions numbered from 1, so no member has the default value 0.
/// </summary>
public enum AndroidPermission
{
    READ_EXTERNAL_STORAGE = 1,              //外部读写权限
    WRITE_EXTERNAL_STORAGE = 2,             //外部存储权限
    READ_PHONE_STATE = 3,                   //电话状态
    ACCESS_COARSE_LOCATION = 4,             //位置权限
}
