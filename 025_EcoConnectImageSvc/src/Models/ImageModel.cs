/*
 * Holds one fetched image: its ID, raw bytes and validity time.
 */
using System;

namespace EcoConnectImageSvc.Models;

public class ImageModel
{
    public long ImageId { get; set; }
    public byte[] ImageData { get; set; }
    public DateTime ValidityTime { get; set; }
}
