/*
 * Declares six internal enum constants, implicitly numbered zero through five in listed order.
 */
namespace Alravia.Operation.Deployment
{
    internal enum ProgressBarDisplayMode
    {
        NoText,
        Percentage,
        CurrProgress,
        CustomText,
        TextAndPercentage,
        TextAndCurrProgress
    }
}
