/*
 * JSON shape of a fuel price feed: a wrapper around one update stamp and its list of prices.
 */
using System.Collections.Generic;

namespace LanteVo.Data
{
    public class GasPrice
    {
        public string last_update_timestamp {get; set;}
        public List<Price> prices {get; set;}
    }

    public class GasPrices
    {
       public GasPrice gas_price { get; set; }   
    }

}
