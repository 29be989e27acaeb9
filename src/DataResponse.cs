//响应数据模块
public class DataResponse : Game.Singleton<DataResponse>
{
}
