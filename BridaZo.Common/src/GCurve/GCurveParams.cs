/*
 * Holds the curve coefficients for GCurveCalculator. gVals is padded at slot 0 so that its indices
 * 1 to 9 line up with A and B.
 */
using System.Linq;
using Efir.DataHub.Models.Models.BridaZo;
using BridaZo.Common.Extensions;

namespace BridaZo.Common.GCurve
{
    public class GCurveParams
    {
        public GCurveParams(double b0, double b1, double b2, double tau, System.Collections.Generic.IEnumerable<double> vals)
        {
            this.beta0val = b0;
            this.beta1val = b1;
            this.beta2val = b2;
            this.tauval = tau;
            // The leading zero shifts vals so the first value becomes gVals[1]. CalcGVal reads
            // nine values, so fewer than nine cause an index error there.
            this.gVals = new double[1].Concat(vals).ToArray();
        }

        public GCurveParams(GCurveOFZResponse gcr)
        {
            beta0val = gcr.beta0val.ToDouble();
            beta1val = gcr.beta1val.ToDouble();
            beta2val = gcr.beta2val.ToDouble();
            tauval = gcr.tauval.ToDouble();
            gVals = new[]{0, gcr.g1val.ToDouble(), gcr.g2val.ToDouble(), gcr.g3val.ToDouble(), gcr.g4val.ToDouble(), gcr.g5val.ToDouble(), gcr.g6val.ToDouble(), gcr.g7val.ToDouble(), gcr.g8val.ToDouble(), gcr.g9val.ToDouble() };
        }

        public double beta0val { get; set; }
        public double beta1val { get; set; }
        public double beta2val { get; set; }
        public double tauval { get; set; }

        public double[] gVals { get; set; }
    }
}
