/*
 * Base for screen data records; its Index property fills the export's Index column.
 */
namespace Yorkie_Pro.Models
{
    public class BaseScDataModel
    {
        public int ID { get; set; }
        public int Index { get; set; }
    }
}
