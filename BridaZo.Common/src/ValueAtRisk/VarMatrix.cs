/*
 * Builds a correlation matrix across risk factors from EmaVarCalculator results. The constructor
 * sorts histories by RiskFactorId and creates one calculator per pair of distinct ids, each fed
 * both histories aligned on every working day, with NaN where a history lacks a day.
 * GetCorrelationMatrix then reads each pair's value for a given date, in that sorted order.
 */
using MathNet.Numerics.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;
using BridaZo.Common.Extensions;
using BridaZo.Common.Models;

namespace BridaZo.Common.ValueAtRisk
{
    class VarMatrix
    {
        private readonly WorkingDays _workingDays;
        private readonly List<RiskFactorHistory> _riskFactors;
        private readonly double _lambda;
        private readonly Dictionary<(int, int), EmaVarCalculator> _calculators;

        public VarMatrix(WorkingDays workingDays, IEnumerable<RiskFactorHistory> riskFactors, double lambda)
        {
            // _lambda and _workingDays must be set before the query below, because ToDictionary
            // runs it at once and GetCalculator reads both fields.
            _lambda = lambda;
            _workingDays = workingDays;
            _riskFactors = riskFactors.OrderBy(riskFactor => riskFactor.RiskFactorId).ToList();
            // Keeps only pairs whose left id is below the right id, so ids 3, 5 and 7 yield the
            // keys (3,5), (3,7) and (5,7). A repeated id paired with another id produces a
            // duplicate key, and ToDictionary throws.
            _calculators = (
                    from left in _riskFactors
                    from pair in
                        (from right in _riskFactors
                        select (left, right)
                        ).Where(pair => pair.left.RiskFactorId < pair.right.RiskFactorId)
                    select
                        (pair.left.RiskFactorId, pair.right.RiskFactorId, GetCalculator(pair.left, pair.right))
                    ).ToDictionary(pair => (pair.Item1, pair.Item2), pair => pair.Item3);
        }

        public IEnumerable<IEnumerable<double>> GetCorrelationMatrix(DateTime date)
        {
            return _riskFactors.Select(left => _riskFactors.Select(right => GetCorrelation(left.RiskFactorId, right.RiskFactorId)));

            // The diagonal is 1, and the ids are swapped into ascending order to hit the stored
            // key, which makes the matrix symmetric.
            double GetCorrelation(int leftId, int rightId)
            {
                if (leftId == rightId)
                    return 1;
                var (left, right) = leftId < rightId ? (leftId, rightId) : (rightId, leftId);
                return _calculators[(left, right)].GetVarData(date).GetEmaCorr();
            }
        }

        EmaVarCalculator GetCalculator(RiskFactorHistory left, RiskFactorHistory right)
        {
            return new EmaVarCalculator(_workingDays, 
                _workingDays.GetWorkingDays().Select(day=> new VarData
                {
                    Date = day, First = left.History.GetValueOrNaN(day), Second = right.History.GetValueOrNaN(day),
                }), 
                _lambda);
        }
    }
}
