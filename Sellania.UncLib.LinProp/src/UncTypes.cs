/*
 * Builds uncertainty budgets from an UncNumber's dependencies. The flat budget has one item per
 * dependency: the absolute Jacobi entry is its component, and that entry's square as a share of
 * the squared standard uncertainty is its percentage. The tree budget treats tab-separated
 * descriptions as paths: it lists every path prefix, aggregates all items at or below each prefix,
 * then nests the aggregated items under their parent prefixes. FlatUncBudgetItem and
 * TreeUncBudgetItem are the data holders returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sellania.UncLib.LinProp.Misc;
using Sellania.UncLib.Core.Unc;
using Sellania.UncLib.Core;
using System.Xml.Serialization;
using Sellania.UncLib.Core.Unc.Interface;


namespace Sellania.UncLib.LinProp
{
    /// <summary>
    /// Helper class for building uncertainty budgets
    /// </summary>
    public static class UncBudget
    {
        /// <summary>
        /// SEPERATOR is a placeholder that is used between two items in the description
        /// </summary>
        public const char SEPERATOR = '\t';

        /// <summary>
        /// Compute a list of <see cref="FlatUncBudgetItem"/> for <see cref="UncNumber"/>
        /// </summary>
        public static FlatUncBudgetItem[] ComputeFlatUncBudget(UncNumber d)
        {
            return ComputeFlatUncBudget(d, null);
        }

        /// <summary>
        /// Compute a list of <see cref="FlatUncBudgetItem"/> for <see cref="UncNumber"/>
        /// </summary>
        public static FlatUncBudgetItem[] ComputeFlatUncBudget(UncNumber d, UnknownIdDecoderDelegate decoder)
        {
            FlatUncBudgetItem[] ret;

            double v_unc = d.StdUnc;
            // A NaN uncertainty still yields items, with NaN percentages; any other value not
            // above zero yields an empty budget and so avoids dividing by zero.
            if ((v_unc > 0) || double.IsNaN(v_unc))
            {
                double v_unc2 = v_unc * v_unc;
                DependsOn[] dep = d.Dependencies;

                int n = dep.Length;
                ret = new FlatUncBudgetItem[n];
                for (int i = 0; i < n; i++)
                {
                    string descr;
                    // The description comes first from the Input itself, then from the decoder,
                    // then from "Unknown Id" plus a separator and the id; the last gathers unnamed
                    // inputs under one "Unknown Id" node of the tree budget.
                    if (string.IsNullOrEmpty(dep[i].Input.Description))
                    {
                        if (decoder == null)
                        {
                            descr = "Unknown Id" + UncBudget.SEPERATOR + dep[i].Input.Id;
                        }
                        else
                        {
                            descr = decoder((dep[i].Input.Id));
                        }
                    }
                    else
                    {
                        descr = dep[i].Input.Description;
                    }
                    double v_jacobi = dep[i].Jacobi;
                    // Example: StdUnc 5 and Jacobi −3 give component 3 and 9/25·100 = 36%. The
                    // percentages sum to 100 only when StdUnc² equals the sum of the squared
                    // entries.
                    ret[i] = new FlatUncBudgetItem()
                    {
                        ID = dep[i].Input.Id,
                        Description = descr,
                        UncComponent = Math.Abs(v_jacobi),
                        UncPercentage = (v_jacobi * v_jacobi) / v_unc2 * 100,
                    };
                }
            }
            else
            {
                ret = new FlatUncBudgetItem[0];
            }

            return ret;
        }

        /// <summary>
        /// Compute a hierarchical list of <see cref="TreeUncBudgetItem"/> for <see cref="UncNumber"/>
        /// </summary>
        public static TreeUncBudgetItem[] ComputeTreeUncBudget(UncNumber d)
        {
            return ComputeTreeUncBudget(d, null);
        }

        /// <summary>
        /// Compute a hierarchical list of <see cref="TreeUncBudgetItem"/> for <see cref="UncNumber"/>
        /// </summary>
        public static TreeUncBudgetItem[] ComputeTreeUncBudget(UncNumber d, UnknownIdDecoderDelegate decoder)
        {
            // Filtering runs over the full prefix list, so intermediate path levels that have no
            // item of their own still become tree nodes with aggregated values.
            FlatUncBudgetItem[] budget = ComputeFlatUncBudget(d, decoder);
            string[] summary = ListAllItems(budget);
            FlatUncBudgetItem[] filtered_budget = Filter(budget, summary);
            return ListChilds(filtered_budget, "");
        }

        /// <summary>
        /// Every prefix of every path, without duplicates. Example: "A\tB\tC" adds "A", "A\tB" and
        /// "A\tB\tC". The sort fixes the order of the tree's siblings.
        /// </summary>
        static string[] ListAllItems(FlatUncBudgetItem[] budget)
        {
            int n = budget.Length;
            List<string> summary = new List<string>();

            for (int i = 0; i < n; i++)
            {
                string[] seperated = budget[i].Description.Split(UncBudget.SEPERATOR);

                for (int j = 0, m = seperated.Length; j < m; j++)
                {
                    string item = string.Join(UncBudget.SEPERATOR.ToString(), seperated, 0, j + 1);

                    if (!summary.Contains(item))
                        summary.Add(item);
                }
            }

            summary.Sort();
            return summary.ToArray();
        }

        /// <summary>
        /// Collects the direct children of root. With root "", every description qualifies and
        /// those without a separator are the top level; with root "A", only "A\t&lt;x&gt;" with no
        /// further separator qualifies. Recursing on each child's full Description builds one level
        /// per path segment.
        /// </summary>
        static TreeUncBudgetItem[] ListChilds(FlatUncBudgetItem[] budget, string root)
        {
            string deeper_root = "";
            if (root.Length > 0) 
                deeper_root = root + UncBudget.SEPERATOR;

            int n = budget.Length;
            List<TreeUncBudgetItem> items = new List<TreeUncBudgetItem>();
            for (int i = 0; i < n; i++)
            {
                string m = budget[i].Description;
                if (m.StartsWith(deeper_root))
                {
                    string submessage = m.Substring(deeper_root.Length);
                    string[] seperated = submessage.Split(UncBudget.SEPERATOR);
                    if (seperated.Length == 1)
                    {
                        TreeUncBudgetItem item = new TreeUncBudgetItem()
                        {
                            ShortDescription = seperated[0],
                            ID = budget[i].ID,
                            Description = budget[i].Description,
                            UncComponent = budget[i].UncComponent,
                            UncPercentage = budget[i].UncPercentage,
                            SubItems = ListChilds(budget, budget[i].Description)
                        };

                        items.Add(item);
                    }
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Makes one aggregated item per prefix. Components combine as a root sum of squares and
        /// percentages add, since percentages are already squared shares. Example: "T\tS" 0.3 and
        /// "T\tD" 0.4 give "T" 0.5.
        /// </summary>
        static FlatUncBudgetItem[] Filter(FlatUncBudgetItem[] budget, string[] filter)
        {
            int na = filter.Length;
            int nb = budget.Length;
            FlatUncBudgetItem[] filteredbudget = new FlatUncBudgetItem[na];

            for (int i = 0; i < na; i++)
            {
                // The default InputId stays when no item has exactly this description, as for
                // intermediate path nodes.
                filteredbudget[i] = new FlatUncBudgetItem()
                {
                    ID = new InputId(),
                    Description = filter[i],
                    UncComponent = 0,
                    UncPercentage = 0
                };

                for (int j = 0; j < nb; j++)
                {
                    // A prefix followed by the separator is required, so "AB" is not counted under
                    // "A".
                    bool check = (budget[j].Description == filter[i] || budget[j].Description.StartsWith(filter[i] + UncBudget.SEPERATOR));
                    if (check)
                        if (budget[j].Description.Length == filter[i].Length)
                        {
                            // The exact match gives its ID only if nothing with a nonzero
                            // component has been accumulated for this prefix yet. If "T\tS" comes
                            // before "T" in the budget, "T" keeps the default id.
                            if (filteredbudget[i].UncComponent == 0) 
                                filteredbudget[i].ID = budget[j].ID;
                            else 
                                filteredbudget[i].ID = new InputId(); //Indicates "Unknown id"
                        }

                    if (check)
                    {
                        filteredbudget[i].UncComponent = Math.Sqrt(filteredbudget[i].UncComponent * filteredbudget[i].UncComponent + budget[j].UncComponent * budget[j].UncComponent);
                        filteredbudget[i].UncPercentage = filteredbudget[i].UncPercentage + budget[j].UncPercentage;
                    }
                }
            }

            return filteredbudget;
        }
    }

    /// <summary>
    /// Represents a flat structured unc budget item
    /// </summary>
    public class FlatUncBudgetItem
    {
        InputId _id;
        string _descr;
        double _unccomponent;
        double _uncpercentage;

        /// <summary>
        /// Id of this input
        /// </summary>
        /// <remarks>
        /// Gets the unique id of `this` input.
        /// Is the default id if input is unknown
        /// </remarks>
        public InputId ID { get { return _id; } set { _id = value; } }
        /// <summary>
        /// The item description
        /// </summary>
        public string Description { get { return _descr; } set { _descr = value; } }
        /// <summary>
        /// The uncertainty component this item provides
        /// </summary>
        public double UncComponent { get { return _unccomponent; } set { _unccomponent = value; } }
        /// <summary>
        /// The relative uncertainty component this item provides (in percent)
        /// </summary>
        public double UncPercentage { get { return _uncpercentage; } set { _uncpercentage = value; } }

        /// <summary>
        /// Override ToString()
        /// </summary>
        public override string ToString()
        {
            return Description + ": " + UncComponent + " " + UncPercentage + "%";
        }
    }

    /// <summary>
    /// Represents a tree structured unc budget item
    /// </summary>
    public class TreeUncBudgetItem : FlatUncBudgetItem
    {
        /// <summary>
        /// _engshortdesc holds the last path segment that ListChilds sets, and _subitems holds the
        /// nested items, an empty array for leaves.
        /// </summary>
        string _engshortdesc;
        TreeUncBudgetItem[] _subitems;

        /// <summary>
        /// The short description of TreeUncBudgetItem
        /// </summary>
        public string ShortDescription { get { return _engshortdesc; } set { _engshortdesc = value; } }
        /// <summary>
        /// Sub item of TreeUncBudgetItem
        /// </summary>
        public TreeUncBudgetItem[] SubItems { get { return _subitems; } set { _subitems = value; } }
    }
}
