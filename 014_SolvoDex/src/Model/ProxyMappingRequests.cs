/*
 * Builds canned answers for the proxy's binary download calls. Each instance holds a job id, an
 * absolute PDF path, absolute preview image paths, and the downloadJob and per-page previewJob XML
 * requests that carry that id. The three subclasses fix the id and files, and relative paths are
 * resolved against the working directory.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SolvoDex.Model
{
    public class ProxyRequestResponse
    {
        public ProxyRequestResponse(String fileId, String filePath, List<String> previewPaths)
        {
            FileId = fileId;
            FilePath = GetAbsolutePathForFile(filePath);
            PreviewPaths = new List<String>();
            PreviewRequests = new List<String>();

            // previewPaths must not be null. The preview request for index i names page i + 1, so
            // page numbers start at one and follow the preview path order.
            for(int i = 0; i < previewPaths.Count; ++i)
            {
                String path = previewPaths[i];
                PreviewPaths.Add(GetAbsolutePathForFile(path));

                PreviewRequests.Add(String.Format(@"<?xml version='1.0' encoding='UTF-8'?><request type=""GET""><uri><userUUID /><command>previewJob</command></uri><fields><sessionToken /><custom key=""jobId"" value=""{0}"" /><custom key=""pageNumber"" value=""{1}"" /></fields></request>", FileId, i + 1));
            }

            Request = String.Format(@"<?xml version='1.0' encoding='UTF-8'?><request type=""GET""><uri><userUUID /><command>downloadJob</command></uri><fields><sessionToken /><custom key=""jobId"" value=""{0}"" /></fields></request>", FileId);
        }

        public String FileId { get; set; }
        public String FilePath { get; set; }
        public List<String> PreviewPaths { get; set; }
        public String Request { get; set; }
        public List<String> PreviewRequests { get; set; }

        /// <summary>
        /// Keeps the working directory up to and including the first hprint\v0.1\ folder, found
        /// case-insensitively, and appends relPath. For example, C:\src\HPrint\v0.1\bin gives
        /// C:\src\HPrint\v0.1\ plus relPath, in the original casing. Without the marker IndexOf
        /// returns -1, so only the first 11 characters are kept, and a shorter path throws.
        /// </summary>
        public static String GetAbsolutePathForFile(String relPath)
        {
            String path = Directory.GetCurrentDirectory();
            int vcIndex = path.ToLower().IndexOf("hprint\\v0.1\\");
            return path.Substring(0, vcIndex + "hprint\\v0.1\\".Length) + relPath;
        }
    }

    public class MetrobcnProxyBinaryRequest : ProxyRequestResponse
    {
        public MetrobcnProxyBinaryRequest() : base(  "metrobcnFileId", 
                                        @"Test\Jobs\metrobcn.pdf", 
                                        new List<String>( new[] {
                                            @"Test\Jobs\Previews\metrobcn.jpg"
                                        }))
        {
        }
    }

    public class LexusProxyBinaryRequest : ProxyRequestResponse
    {
        public LexusProxyBinaryRequest() : base("LexusFileId", 
                                        @"Test\Jobs\Lexus.pdf", 
                                        new List<String>( new[]{  
                                            @"Test\Jobs\Previews\Lexus_1.jpg", 
                                            @"Test\Jobs\Previews\Lexus_2.jpg"   
                                        }))
        {
        }
    }

    public class RealFileIDBinaryRequest : ProxyRequestResponse
    {
        public RealFileIDBinaryRequest() : base("e60d71146db93043bcd4f96428a67b1a", 
                                        @"Test\Jobs\metrobcn.pdf", 
                                        new List<String>(new[]{  
                                            @"Test\Jobs\Previews\metrobcn.jpg"
                                        }))
        {
        }
    }
}
