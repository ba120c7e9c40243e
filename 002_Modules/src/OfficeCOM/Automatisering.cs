using OpenACInterface.Koppelingen.Types;

namespace OfficeCOM
{
    internal static class Automatisering
    {
        /// <summary>
        /// Voert de actie uit met de Office-applicatie en sluit die eventueel af;
        /// mislukt het, dan een Error-result met de melding van Office
        /// </summary>
        public static Result Voer<T>(T applicatie, Action<T> actie, Action<T>? afsluiten = null)
        {
            var result = new Result();
            try
            {
                actie(applicatie);
            }
            catch (Exception ex)
            {
                result.Code = ResultCode.Error;
                result.Message = ex.Message;
            }
            finally
            {
                afsluiten?.Invoke(applicatie);
            }
            return result;
        }
    }
}
