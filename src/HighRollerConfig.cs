/*
 * Describes a config entry by Id, file name and credit amount; its unlock key is the Id followed
 * by "Unlocked".
 */
namespace Engine
{
    public class HighRollerConfig
    {
        public HighRollerConfig() {
        }

        public string Id { get; set; }
        public string FileName { get; set; }
        public long CreditAmount { get; set; }

        public string GetUnlockKey() {
            return Id + "Unlocked";
        }
    }
}
