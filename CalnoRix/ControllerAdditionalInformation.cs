/*
 * Carries one extra controller flag: whether matrix switching is enabled.
 */
namespace CalnoRix
{
    public struct ControllerAdditionalInformation
    {
        public bool isMatrixSwitchingEnabled;
    }
}
