/*
 * Defines integer codes for user status: not active, active, locked, and irrecoverably locked.
 */
namespace BrariTro.Messages
{
    public class SecPKIDBUserStatusType
    {
        public const int kUserStatusTypeNotActive = 0;
        public const int kUserStatusTypeActive = 1;
        public const int kUserStatusTypeLocked = 2;
        public const int kUserStatusTypeIrrecoverablyLocked = 3;
    }
}
