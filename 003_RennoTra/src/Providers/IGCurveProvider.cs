/*
 * GetValues returns a point of caller-chosen type T for a date and a day count; T must implement
 * IGCurvePoint and have a parameterless constructor.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using RennoTra.LocalStorage;

namespace RennoTra.Providers
{
    public interface IGCurveProvider
    {
        Task<T> GetValues<T>(DateTime date, double days) where T : IGCurvePoint, new();
    }
}
