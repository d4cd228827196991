/*
 * Flattens the five bait model types into one shape for BaitCard, copying values when constructed.
 * Only Bait and BaitFieldProduct supply price and money type. BaitProduct adds shopBait. YardBait
 * and BaitCollectionData give only name, number and type, so amount and price stay 0.
 */
using Zenrilin.Model;

public class BaitCommon
{
    public int baitNum;
    public BaitType baitType;
    public int amount;
    public int price;
    public MoneyType moneyType;
    public bool newCollected;
    public string baitName;
    public bool shopBait;

    public BaitCommon(Bait bait)
    {
        baitName = bait.baitName;
        baitNum = bait.baitNum;
        baitType = bait.baitType;
        amount = bait.amount;
        price = bait.sellPrice;
        moneyType = bait.sellMoneyType;
    }

    public BaitCommon(BaitProduct bait)
    {
        baitName = bait.baitName;
        baitNum = bait.baitNum;
        baitType = bait.BaitType;
        amount = bait.amount;
        shopBait = bait.shopBait;
    }

    public BaitCommon(YardBait bait)
    {
        baitName = bait.baitName;
        baitNum = bait.baitNum;
        baitType = bait.baitType;
    }

    public BaitCommon(BaitFieldProduct bait)
    {
        baitName = bait.baitName;
        baitNum = bait.baitNum;
        baitType = bait.baitType;
        amount = bait.ownAmount;
        // Field products take price and currency from their baitSale entry.
        price = bait.baitSale.price;
        moneyType = bait.baitSale.moneyType;
    }

    public BaitCommon(BaitCollectionData bait)
    {
        baitName = bait.baitName;
        baitNum = bait.baitNum;
        baitType = bait.baitType;
    }
}
