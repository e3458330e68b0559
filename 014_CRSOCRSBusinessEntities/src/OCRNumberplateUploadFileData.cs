/*
 * Adds an uploaded file, which ASP.NET Core binds from the multipart form field named "file".
 */
namespace com.fennozo.CRSOCRSBusinessEntities
{
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;

    public class OCRNumberplateUploadFileData : OCRNumberplateFileData
    {
        [FromForm(Name = "file")]
        public IFormFile File { get; set; }

    }
}
