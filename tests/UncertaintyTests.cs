/*
 * Checks first-order uncertainty propagation. Each UncNumber carries a value, a standard
 * uncertainty and a list of dependencies on input ids, each with a Jacobi entry equal to the
 * derivative times the input's uncertainty. Operators merge these lists so that entries on the
 * same id add before squaring. Facts cover inputs, elementary functions against their analytic
 * derivatives, atan2, degrees of freedom and coverage intervals, direct and numerical system
 * steps, covariance and budgets, and XML and binary persistence including older layouts.
 * Correlation is checked by subtracting two results and expecting an exact number.
 */
using System;
using System.IO;
using System.Linq;
using Sellania.UncLib.Core;
using Sellania.UncLib.Core.Unc;
using Sellania.UncLib.LinProp;
using Xunit;

namespace Tests
{
    public class UncertaintyTests
    {
        /// <summary>
        /// Makes an input with a fresh id; idof is the inverse degrees of freedom, so 0.25 means
        /// four degrees of freedom and 0 gives the normal case.
        /// </summary>
        static UncNumber In(double value, double stdunc, string desc = "", double idof = 0)
        {
            return new UncNumber(value, stdunc, idof, InputId.NewInputId(), desc);
        }

        /// <summary>
        /// An exact number is both flagged constant and has zero uncertainty, which is what remains
        /// when all dependency entries cancel.
        /// </summary>
        static void Exact(UncNumber x)
        {
            Assert.True(x.IsConst);
            Assert.Equal(0, x.StdUnc);
        }

        [Fact]
        public void CreateInputs_HaveTheirValueAndUncertainty_AndADoubleIsExact()
        {
            UncNumber a = new UncNumber(2, 0.1);
            Assert.Equal(2, a.Value);
            Assert.Equal(0.1, a.StdUnc);
            Assert.False(a.IsConst);
            // A negative uncertainty is stored as its magnitude.
            Assert.Equal(0.1, new UncNumber(2, -0.1).StdUnc);

            // The implicit conversion from double gives an exact constant with no dependencies.
            UncNumber c = 5.0;
            Assert.Equal(5, c.Value);
            Exact(c);

            // Two numbers built on the same id (also one parsed back from its text) are one input.
            InputId id = InputId.NewInputId();
            UncNumber x = new UncNumber(1, 0.2, 0.25, id, "x");
            Assert.Equal(0.25, x.IDof);
            Assert.Equal("x", x.Dependencies[0].Input.Description);
            // An id rebuilt from its string is the same input, so the difference cancels. A number
            // with its own fresh id is independent, and the difference then has √(0.04+0.04) =
            // 0.2·√2.
            Exact(x - new UncNumber(1, 0.2, 0.25, new InputId(id.ToString())));
            Assert.Equal(0.2 * Math.Sqrt(2), (x - new UncNumber(1, 0.2, 0.25)).StdUnc, 12);
        }

        [Fact]
        public void Arithmetic_PropagatesAndKeepsCorrelation()
        {
            UncNumber a = new UncNumber(2, 0.1), b = new UncNumber(3, 0.2);
            UncNumber y = a * b;
            Assert.Equal(6, y.Value);
            // For the product, the Jacobi entries are b·0.1 = 0.3 and a·0.2 = 0.4, so √(0.09+0.16)
            // = 0.5.
            Assert.Equal(0.5, y.StdUnc, 12);
            Assert.Equal(Math.Sqrt(0.01 + 0.04), (a + b).StdUnc, 12);
            // For the quotient, ∂/∂a = 1/b = 1/3 and ∂/∂b = −a/b² = −2/9, which gives 0.1²/9 +
            // 0.2²·4/81 under the root.
            Assert.Equal(Math.Sqrt(0.1 * 0.1 / 9 + 0.2 * 0.2 * 4 / 81), (a / b).StdUnc, 12);
            // Entries on the same id cancel, so a−a, a/a and a+(−a) are all exact.
            Exact(a - a);
            Exact(a / a);
            Exact(a + (-a));

            UncNumber x = new UncNumber(0.5, 0.01);
            // Each case pairs the operation, the plain double function and its derivative at 0.5.
            var cases = new (Func<UncNumber, UncNumber> f, Func<double, double> g, double d)[]
            {
                (v => v.Exp(), Math.Exp, Math.Exp(0.5)),
                (v => v.Log(), Math.Log, 2),
                (v => v.Log10(), Math.Log10, 2 / Math.Log(10)),
                (v => v.Sqrt(), Math.Sqrt, 1 / (2 * Math.Sqrt(0.5))),
                (v => v.Pow(3), v => v * v * v, 3 * 0.25),
                (v => v.Pow((UncNumber)2.5), v => Math.Pow(v, 2.5), 2.5 * Math.Pow(0.5, 1.5)),
                (v => v.Sin(), Math.Sin, Math.Cos(0.5)),
                (v => v.Cos(), Math.Cos, -Math.Sin(0.5)),
                (v => v.Tan(), Math.Tan, 1 / (Math.Cos(0.5) * Math.Cos(0.5))),
                (v => v.Asin(), Math.Asin, 1 / Math.Sqrt(0.75)),
                (v => v.Acos(), Math.Acos, -1 / Math.Sqrt(0.75)),
                (v => v.Atan(), Math.Atan, 1 / 1.25),
                (v => v.Sinh(), Math.Sinh, Math.Cosh(0.5)),
                (v => v.Cosh(), Math.Cosh, Math.Sinh(0.5)),
                (v => v.Tanh(), Math.Tanh, 1 - Math.Tanh(0.5) * Math.Tanh(0.5)),
                (v => v.Asinh(), Math.Asinh, 1 / Math.Sqrt(1.25)),
                (v => (v + (UncNumber)1.5).Acosh(), v => Math.Acosh(v + 1.5), 1 / Math.Sqrt(3)),
                (v => v.Atanh(), Math.Atanh, 1 / 0.75),
                (v => (-v).Abs(), v => v, 1),
            };
            foreach (var c in cases)
            {
                // The result must have the value g(0.5), the uncertainty |d|·0.01 and a signed
                // Jacobi d·0.01, so negative slopes such as those of Cos and Acos keep their sign.
                // Acosh is taken at 0.5+1.5 = 2, inside its domain, with slope 1/√3. |−v| has
                // slope +1.
                UncNumber r = c.f(x);
                Assert.Equal(c.g(0.5), r.Value, 12);
                Assert.Equal(Math.Abs(c.d) * 0.01, r.StdUnc, 12);
                Assert.Equal(c.d * 0.01, r.Dependencies[0].Jacobi, 12);
            }
            // Pow with an uncertain exponent propagates the exponent too: d(a^b)/db = a^b ln a.
            Assert.Equal(Math.Sqrt(Math.Pow(3 * 4 * 0.1, 2) + Math.Pow(8 * Math.Log(2) * 0.2, 2)), a.Pow(b).StdUnc, 12);
            // With exponent 0 the result is the constant 1 with zero slope, so nothing is
            // propagated.
            Exact(a.Pow(0));
        }

        [Fact]
        public void Atan2_FollowsTheQuadrantOfBothArguments()
        {
            foreach (double yv in new[] { 1.0, -1.0, 0.0 })
                foreach (double xv in new[] { 2.0, -2.0, 0.0 })
                {
                    // Every sign pair, including x = 0 and the origin, must give Math.Atan2's
                    // quadrant-correct value.
                    UncNumber r = new UncNumber(yv, 0.1).Atan2(new UncNumber(xv, 0.1));
                    Assert.Equal(Math.Atan2(yv, xv), r.Value, 12);
                    // For nonzero x the two terms are 0.1·y/r² and 0.1·x/r² with r² = x²+y², which
                    // sum in quadrature to 0.1·r/r².
                    if (xv != 0)
                        Assert.Equal(0.1 * Math.Sqrt(xv * xv + yv * yv) / (xv * xv + yv * yv), r.StdUnc, 12);
                }
        }

        [Fact]
        public void Statistics_WelchSatterthwaite_Moments_AndCoverageInterval()
        {
            UncNumber a = In(10, 1, idof: 0.25), b = In(0, 1);
            UncNumber s = a + b;
            Assert.Equal(Math.Sqrt(2), s.StdUnc, 12);
            // Welch–Satterthwaite gives idof = Σ(u_i⁴·idof_i)/u⁴ = (1·0.25 + 1·0)/4 = 0.0625, that
            // is, 16 effective degrees of freedom.
            Assert.Equal(0.0625, s.IDof, 12);
            Assert.Equal(0, b.IDof);
            Assert.Equal(0, ((UncNumber)1.0).IDof);

            // Moments are taken about the value: order 0 is 1, odd orders are 0, order 2 is u² = 2
            // and order 4 is 3·u⁴ = 12.
            Assert.Equal(1, s.GetMoment(0), 12);
            Assert.Equal(0, s.GetMoment(3));
            Assert.Equal(2, s.GetMoment(2), 12);
            Assert.Equal(3 * 4, s.GetMoment(4), 12);

            // Intervals are value ± k·u, where k is the normal quantile 1.959964 when idof is 0
            // and the Student t quantile for the degrees of freedom otherwise.
            double[] ci = b.GetCoverageInterval(0.95);
            Assert.Equal(-1.9599640, ci[0], 6);
            Assert.Equal(1.9599640, ci[1], 6);
            ci = a.GetCoverageInterval(0.95);   // 4 degrees of freedom
            Assert.Equal(10 - 2.7764451, ci[0], 6);
            Assert.Equal(10 + 2.7764451, ci[1], 6);
            ci = s.GetCoverageInterval(0.95);   // 16 degrees of freedom
            Assert.Equal(2.1199053 * Math.Sqrt(2), ci[1] - 10, 6);
            // An exact number's interval collapses to [value, value].
            Assert.Equal(new[] { 3.0, 3.0 }, ((UncNumber)3.0).GetCoverageInterval(0.95));
            // Probabilities of 1 and 0 are rejected with a plain Exception.
            Assert.Throws<Exception>(() => b.GetCoverageInterval(1));
            Assert.Throws<Exception>(() => b.GetCoverageInterval(0));
        }

        [Fact]
        public void SystemInit_WithKnownDerivatives_EqualsTheChainedOperators()
        {
            UncNumber a = new UncNumber(2, 0.1), b = new UncNumber(3, 0.2);
            UncNumber y = new UncNumber();
            // Init takes a value computed elsewhere, the inputs and the partial derivatives ∂y/∂a
            // = b = 3 and ∂y/∂b = a = 2, and builds the same dependencies as a*b, so the
            // difference is exact.
            y.Init(6, new[] { a, b }, new[] { 3.0, 2.0 });
            Assert.Equal(6, y.Value);
            Assert.Equal(0.5, y.StdUnc, 12);
            Exact(y - a * b);

            // The same input reached through two system inputs adds up.
            UncNumber z = new UncNumber();
            // Both derivatives apply to a, so the entries add to 2·0.1 = 0.2 instead of √2·0.1.
            z.Init(4, new[] { a, a }, new[] { 1.0, 1.0 });
            Assert.Equal(0.2, z.StdUnc, 12);
        }

        [Fact]
        public void NumericalStep_AgreesWithTheAnalyticResult_AndStaysCorrelated()
        {
            UncNumber a = new UncNumber(2, 0.1), b = new UncNumber(3, 0.2);
            // NumericalStep maps a plain double function over the inputs to one UncNumber per
            // output, tied to the ids of those inputs; the constant third input adds no
            // uncertainty.
            UncNumber[] y = UncNumerical.NumericalStep(x => new[] { x[0] * x[1] * x[2], x[0] + x[1] }, new[] { a, b, (UncNumber)1.0 });
            Assert.Equal(2, y.Length);
            Assert.Equal(6, y[0].Value, 12);
            Assert.Equal(0.5, y[0].StdUnc, 12);
            Assert.Equal(0, (y[0] - a * b).StdUnc, 12);
            Assert.Equal(0, (y[1] - a - b).StdUnc, 12);

            // Here an explicit step of 1e-7 is given for the single input, and the match with the
            // analytic Exp is checked to six places only.
            UncNumber[] e = UncNumerical.NumericalStep(x => new[] { Math.Exp(x[0]) }, new[] { a }, new[] { 1e-7 });
            Assert.Equal(a.Exp().StdUnc, e[0].StdUnc, 6);
            Assert.Equal(0, (e[0] - a.Exp()).StdUnc, 6);
        }

        [Fact]
        public void UncList_GivesCovarianceJacobiansAndUncComponents()
        {
            UncNumber a = new UncNumber(2, 0.1), b = new UncNumber(3, 0.2);
            UncNumber y = a * b, z = a + b, w = y + z;
            // The implicit conversion from an array gives a list whose entries share inputs a and
            // b.
            UncList yz = new[] { y, z };

            // Covariance sums products of Jacobi entries on the same input: y has (0.3, 0.4) and z
            // has (0.1, 0.2), so cov = 0.03 + 0.08 = 0.11, and the matrix is symmetric.
            Number[][] cv = yz.GetCovariance();
            Assert.Equal(0.25, cv[0][0].Value, 12);
            Assert.Equal(0.05, cv[1][1].Value, 12);
            Assert.Equal(0.3 * 0.1 + 0.4 * 0.2, cv[0][1].Value, 12);
            Assert.Equal(cv[0][1], cv[1][0]);

            // There is one row per entry and one column per input, in the order a, b, and each
            // cell holds the Jacobi entry rather than the raw derivative.
            Number[][] j = yz.GetJacobi();
            Assert.Equal(new[] { 0.3, 0.4, 0.1, 0.2 }, j.SelectMany(r => r).Select(n => Math.Round(n.Value, 12)));

            // Against the inputs: the partial derivatives; against intermediates: through the inverse.
            UncList wl = w;
            // Against a and b the derivatives are ∂w/∂a = b+1 = 4 and ∂w/∂b = a+1 = 3; against y
            // and z each is 1, because w = y+z.
            Assert.Equal(new[] { 4.0, 3.0 }, wl.GetJacobi2((UncList)new[] { a, b })[0].Select(n => Math.Round(n.Value, 9)));
            Assert.Equal(new[] { 1.0, 1.0 }, wl.GetJacobi2(yz)[0].Select(n => Math.Round(n.Value, 9)));
            // Each component is the derivative times the intermediate's uncertainty: 1·0.5 for y
            // and 1·√0.05 for z.
            Number[][] uc = wl.GetUncComponent(yz);
            Assert.Equal(0.5, uc[0][0].Value, 9);
            Assert.Equal(Math.Sqrt(0.05), uc[0][1].Value, 9);

            // An identity Jacobi (inputs of unit uncertainty) is taken as it is.
            UncNumber p = new UncNumber(1, 1), q = new UncNumber(1, 1);
            Assert.Equal(new[] { 2.0, 3.0 }, ((UncList)(p * 2.0 + q * 3.0)).GetJacobi2((UncList)new[] { p, q })[0].Select(n => n.Value));
            Assert.Equal(new[] { 2.0, 3.0 }, ((UncList)(p * 2.0 + q * 3.0)).GetUncComponent((UncList)new[] { p, q })[0].Select(n => n.Value));
        }

        [Fact]
        public void Budgets_GiveComponentsAndPercentages_FlatAndGroupedByDescription()
        {
            // Descriptions split at the tab into a group and an item; u has no description.
            UncNumber a = In(2, 0.1, "length\ta"), b = In(3, 0.2, "length\tb"), c = In(0, 1.2, "temperature"), u = In(0, 0.9);
            UncNumber y = a * b + c + u;
            // The variance is 0.09 + 0.16 + 1.44 + 0.81 = 2.5.
            Assert.Equal(Math.Sqrt(2.5), y.StdUnc, 12);

            // The flat budget has one item per input, in the order a, b, c, u, each with the
            // component |Jacobi|.
            FlatUncBudgetItem[] flat = UncBudget.ComputeFlatUncBudget(y);
            Assert.Equal(new[] { 0.3, 0.4, 1.2, 0.9 }, flat.Select(i => Math.Round(i.UncComponent, 12)));
            Assert.Equal(100, flat.Sum(i => i.UncPercentage), 9);
            // The percentage is component²/variance·100, so a gives 0.09/2.5·100 = 3.6, and all
            // items sum to 100.
            Assert.Equal(0.09 / 2.5 * 100, flat[0].UncPercentage, 9);
            // An input with no description is labelled "Unknown Id", a tab and its id, and a
            // supplied id-to-text function is used for it instead.
            Assert.Equal("Unknown Id\t" + u.Dependencies[0].Input.Id, flat[3].Description);
            Assert.Equal("dec", UncBudget.ComputeFlatUncBudget(y, id => "dec")[3].Description);
            // A constant has no inputs, so its budget is empty.
            Assert.Empty(UncBudget.ComputeFlatUncBudget((UncNumber)1.0));

            TreeUncBudgetItem[] tree = UncBudget.ComputeTreeUncBudget(y);
            // Ordinal sorting puts "Unknown Id" before the lowercase groups; the tree's own order
            // is not asserted.
            Assert.Equal(new[] { "Unknown Id", "length", "temperature" }, tree.Select(i => i.ShortDescription).OrderBy(t => t, StringComparer.Ordinal));
            TreeUncBudgetItem len = tree.Single(i => i.ShortDescription == "length");
            // The length group combines a and b as √(0.09+0.16) = 0.5, which is 0.25/2.5 = 10
            // percent.
            Assert.Equal(0.5, len.UncComponent, 12);
            Assert.Equal(0.25 / 2.5 * 100, len.UncPercentage, 9);
            // A group item carries a default-constructed InputId, while its leaves carry their
            // inputs' ids and have no sub-items.
            Assert.Equal(new InputId(), len.ID);
            Assert.Equal(new[] { "a", "b" }, len.SubItems.Select(i => i.ShortDescription));
            Assert.Equal(a.Dependencies[0].Input.Id, len.SubItems[0].ID);
            Assert.Equal(0.4, len.SubItems[1].UncComponent, 12);
            Assert.Empty(len.SubItems[1].SubItems);
            Assert.Equal(1.2, tree.Single(i => i.ShortDescription == "temperature").UncComponent, 12);
        }

        [Fact]
        public void Persistence_XmlAndBinary_GiveBackValueUncertaintyAndCorrelation()
        {
            UncNumber a = In(2, 0.1, "len\ta", 0.25), b = In(3, 0.2);
            UncNumber y = a * b;

            // The XML round trip keeps value, uncertainty, idof and input ids, so subtracting the
            // original cancels exactly.
            string xml = y.XmlSerializeToString();
            UncNumber x = new UncNumber().XmlDeserializeFromString(xml);
            Assert.Equal(6, x.Value);
            Assert.Equal(y.StdUnc, x.StdUnc);
            Assert.Equal(y.IDof, x.IDof);
            Exact(x - y);
            // A constant also round-trips and stays exact.
            Exact(new UncNumber().XmlDeserializeFromString(((UncNumber)4.0).XmlSerializeToString()) - 4.0);

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                y.XmlSerialize(path);
                Exact(new UncNumber().XmlDeserialize(path) - y);
            }
            finally { File.Delete(path); }

            MemoryStream ms = new MemoryStream();
            y.BinaryWriteDataTo(new BinaryWriter(ms));
            // The stream is rewound so that the reader starts at the first written field.
            ms.Position = 0;
            UncNumber r = new UncNumber();
            r.BinarySetDataFrom(new BinaryReader(ms));
            Assert.Equal(6, r.Value);
            Exact(r - y);
        }

        [Fact]
        public void Persistence_ReadsOlderLayouts_AndRejectsNegativeCounts()
        {
            // Binary format 2: fixed 24-byte ids, no description.
            byte[] id = Enumerable.Range(1, 24).Select(i => (byte)i).ToArray();
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // The fields are an int, the value, the layout number, the dependency count, and then
            // for each dependency its 24-byte id, idof and Jacobi; a single Jacobi of 0.3 gives a
            // StdUnc of 0.3.
            w.Write(1); w.Write(6.5); w.Write(2); w.Write(1); w.Write(id); w.Write(0.5); w.Write(0.3);
            ms.Position = 0;
            UncNumber r = new UncNumber();
            r.BinarySetDataFrom(new BinaryReader(ms));
            Assert.Equal(6.5, r.Value);
            Assert.Equal(0.3, r.StdUnc);
            Assert.Equal(0.5, r.IDof);
            Exact(r - new UncNumber(6.5, 0.3, 0.5, new InputId(id)));

            ms = new MemoryStream();
            w = new BinaryWriter(ms);
            // The same header with layout 4 and a count of −1 must throw InvalidDataException.
            w.Write(1); w.Write(1.0); w.Write(4); w.Write(-1);
            ms.Position = 0;
            Assert.Throws<InvalidDataException>(() => new UncNumber().BinarySetDataFrom(new BinaryReader(ms)));

            // XML: the older Uncertainty layout with bare Input entries.
            InputId xid = InputId.NewInputId();
            // Bare Input elements hold id, idof and Jacobi directly; the Jacobi 0.7 becomes the
            // uncertainty, and the id links the result to a number built on that id.
            string xml = "<UncNumber><Value>1.5</Value><Uncertainty><Dependencies><Input><Id>" + xid
                + "</Id><IDof>0</IDof><Jacobi>0.7</Jacobi></Input></Dependencies></Uncertainty></UncNumber>";
            UncNumber x = new UncNumber().XmlDeserializeFromString(xml);
            Assert.Equal(1.5, x.Value);
            Exact(x - new UncNumber(1.5, 0.7, 0, xid));
        }
    }
}
