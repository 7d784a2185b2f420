/*
 * Maps marker JSON to a MarkerItem row keyed by image and position. ToItem leaves Id at 0, so the
 * AutoIncrement primary key gets its value from SQLite on Insert, and ImageData.ToImageItem
 * overwrites the parsed IdImage with its own image id before the conversion.
 */
using System.Runtime.Serialization;
using SQLite;

namespace MITANOR.Entities
{
    public class MarkerItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        
        public int IdImage { get; set; }
        
        public string Title { get; set; }
        
        public double PositionX { get; set; }

        public double PositionY { get; set; }
    }
    
    // Json Parsing classes
    [DataContract]
    public class MarkerData
    {
        [DataMember(Name="id_image")]
        public int IdImage { get; set; }
        
        [DataMember(Name="title")]
        public string Title { get; set; }
        
        [DataMember(Name="position_x")]
        public double PositionX { get; set; }
        
        [DataMember(Name="position_y")]
        public double PositionY { get; set; }

        public MarkerItem ToItem()
        {
            return new MarkerItem
            {
                IdImage = IdImage,
                Title = Title,
                PositionX = PositionX,
                PositionY = PositionY
            };
        }
    }
}
