namespace GameDemo
{
    struct BestBuyer
    {
        public int moneyCardNum;
        public int BuyerID;
    }

    /// <summary>
    /// Per land: the highest BuyLand bid with its player, and the resource cards that Support
    /// cards put against buying it.
    /// </summary>
    class CompeteInformation
    {
        public int nPlayerCnt;
        public BestBuyer[] bestBuyers;
        public int[] supportMoneyCards;

        public CompeteInformation(int nPlayerCnt)
        {
            this.nPlayerCnt = nPlayerCnt;
            bestBuyers = new BestBuyer[GlobalInfo.districts.Length];
            supportMoneyCards = new int[GlobalInfo.districts.Length];
        }
    }
}
