/*
 * Names the three operation strings a caller can pass with a notification.
 */
namespace MinoTia.EVS.CTSEventing
{
    public static class OperationType
    {
        public static readonly string create = "create";
        public static readonly string update = "update";
        public static readonly string delete = "delete"; 
    }
}
