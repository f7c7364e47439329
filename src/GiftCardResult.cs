// 服务器返回是否领取成功的数据
public class GiftCardResult {
	public bool _success;		// 是否领取成功
	/// <summary>
	/// Plain public field; it is 0 until something assigns it.
	/// </summary>
	public int _diamond_count;
}
