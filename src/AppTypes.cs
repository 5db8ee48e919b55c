/// <summary>
/// AR 界面状态. ARButtonPanel.SetState shows one button panel per state; the first value is the
/// state a new panel starts in.
/// </summary>
public enum ARStatue
{
    CheckPanelEnd,  //识别完成/空闲：添加物品、拍照
    CantPlace,      //放置中，准星下没有地面
    CanPlace,       //放置中，可以放置
    ProductPlaced,  //已放置/选中物品：替换、删除
    End             //结束：添加、保存
}

/// <summary>
/// EventManager 的事件键.
/// </summary>
public enum EventKey
{
    OnProductPanelClose,    //商品面板关闭，参数为选中的 ProductItem 或 null
    OnReturnErr             //接口返回，参数为 int 错误码
}

/// <summary>
/// 下载文件的类型: image types become textures in ResourceManager.MTextures, the others are files
/// kept under ResourceManager.localPath.
/// </summary>
public enum ResourceType
{
    Image,
    ImageZip,
    JsonZip,
    ObjZip,
    BundleFile
}

/// <summary>
/// 物品手柄类型: lift it, turn it, or show its height.
/// </summary>
public enum ControllerType
{
    Move,
    Rotate,
    ShowHigh
}

/// <summary>
/// 商品面板类型. The value names the prefab under Resources/Prefabs/ProductPanel/.
/// </summary>
public enum ProductItemType
{
    Normal,         //房间视图的商品面板
    DownTip,        //AR 的商品面板：点选时先下载全部文件
    ProductItem     //商品列表项
}

/// <summary>
/// 商品列表的四个筛选条件.
/// </summary>
public enum CategoryType
{
    Module,     //模块 C1/C2
    Brand,      //品牌
    Makeup,     //定制类型
    Category    //品类
}

/// <summary>
/// 房间盒子的手柄: Left and Right turn the box about a vertical edge, Center tilts the camera.
/// </summary>
public enum WhichSide
{
    Right,
    Left,
    Center
}
