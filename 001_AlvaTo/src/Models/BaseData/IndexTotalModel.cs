/*
 * Holds four decimal totals and one int count. The constructor sets each one to zero explicitly,
 * which matches the values C# gives them by default.
 */
namespace AlvaTo.Models.BaseData
{
    public class IndexTotalModel
    {
        public decimal pos_amt { get; set; }
        public decimal porfit_amt { get; set; }
        public int pos_sum { get; set; }

        /// <summary>
        /// 应收货款
        /// </summary>
        public decimal ys_amt { get; set; }

        public decimal pos_amt_rate { get; set; }
        public IndexTotalModel()
        {
            this.pos_amt = 0.00M;
            this.porfit_amt = 0.00M;
            this.pos_sum = 0;
            this.ys_amt = 0.00M;
            this.pos_amt_rate = 0.00M;
        }
    }
}
