/// <summary>
/// Holds one market entry as seven integers copied unchanged from the constructor; nothing is
/// parsed, checked or derived, and no order between PriceMin and PriceAv is enforced.
/// </summary>
public class GameMarket {
    public int Num;
    public int ItemNum;
    public int Need;
    public int Give;
    public int PriceMin;
    public int PriceAv;
    public int Fraction;

    public GameMarket(int Num, int ItemNum, int Need, int Give, int PriceMin, int PriceAv, int Fraction) {
        this.Num = Num;
        this.ItemNum = ItemNum;
        this.Need = Need;
        this.Give = Give;
        this.PriceMin = PriceMin;
        this.PriceAv = PriceAv;
        this.Fraction = Fraction;
    }
}
