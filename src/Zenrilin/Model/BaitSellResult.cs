namespace Zenrilin.Model
{
    /// <summary>
    /// 찌 판매 결과.
    /// </summary>
    public class BaitSellResult
    {
        /// <summary>
        /// 판매한 찌의 번호.
        /// </summary>
        public int baitNum;

        /// <summary>
        /// 지급 받은 금액의 종류.
        /// </summary>
        public MoneyType moneyType;

        /// <summary>
        /// 판매 단가.
        /// </summary>
        public int sellPrice;

        /// <summary>
        /// 판매 수량.
        /// </summary>
        public int sellAmount;

        /// <summary>
        /// 총 판매 금액.
        /// </summary>
        public int totalPrice;
    }
}
