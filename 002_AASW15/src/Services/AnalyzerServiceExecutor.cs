/*
 * Wraps one analyzer request in the service's stage gate: ANATEMPLATE waits for Connected, marks
 * the service Writing, runs the delegate and restores the found stage in finally. Failures are
 * logged and yield default unless throwException rethrows them.
 */
using System;
using System.Threading.Tasks;
using EllaLio.Core.Data.Analyzer;
using AASW15.Interfaces;
using AASW15.Models;
using MITEVEX.Utility.Core;
using System.Diagnostics.CodeAnalysis;
using static EllaLio.Core.Communication.CommandConstants;

namespace AASW15.Services
{
    public class AnalyzerServiceExecutor<T>
    {
        public static async Task<T?> ANATEMPLATE(Func<Task<T>> executor,
                                                 AnalyzerService service,
                                                 bool throwException = false)
        {
            e_AnaServiceStage? previousStage = null;
            Exception? error = null;

            try
            {
                // wait for connected -> SET AS WRITING
                var curStage = await service.WaitStage(e_AnaServiceStage.Connected, e_AnaServiceStage.Writing).ConfigureAwait(false);
                previousStage = curStage;


                // execute
                return await executor();
            }
            catch (Exception ex)
            {
                Logger.E("ANATEMPLATE Request: failure", ex);
                error = ex;
            }
            finally
            {
                // previousStage stays null if WaitStage threw, so a stage that was never claimed
                // is not overwritten.
                if (previousStage != null)
                    service.Stage = previousStage.Value;
            }

            if (error != null && throwException) throw error;

            // With an unconstrained T, a value type gives its default value, such as 0, rather
            // than null.
            return default;
        }
    }
}
