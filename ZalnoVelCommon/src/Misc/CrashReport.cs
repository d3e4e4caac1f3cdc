/*
 * Collects crash dumps from the Dump folder under GlobalData.CrashPath and mails them. HasReport
 * says whether any .dmp file is there. SendCrashReportViaSMTP zips the dumps, the app trace log
 * and the crash log into a timestamped zip in that same folder and sends it as an attachment. On
 * success it deletes every file in the folder. Errors during sending are swallowed and reported
 * only through the return value.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Net;
using System.Net.Mail;
using ZalnoVel.Common.Utils;
using System.Threading;

namespace ZalnoVel.Common.Misc
{
	public class CrashReport
	{
		/// <summary>
		/// Checks for a .dmp extension in any letter case, so a folder holding only zips from
		/// earlier failed sends counts as having no report.
		/// </summary>
		public static bool HasReport()
		{
			if (Directory.Exists(GlobalData.CrashPath))
			{
				if (Directory.Exists(Path.Combine(GlobalData.CrashPath, "Dump")) 
					&& Directory.GetFiles(Path.Combine(GlobalData.CrashPath, "Dump")).Length > 0)
				{
					string[] fileList = Directory.GetFiles(Path.Combine(GlobalData.CrashPath, "Dump"));
					for (int i = 0; i < fileList.Length; ++i)
					{
						if (Path.GetExtension(fileList[i]).ToLower() == ".dmp")
						{
							return true;
						}
					}
					return false;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true when there is nothing to send and true after a successful send. Returns
		/// false when any step inside the try block throws. Errors while building the zip happen
		/// outside the try, so they propagate to the caller.
		/// </summary>
		public static bool SendCrashReportViaSMTP()
		{
			bool bResult = false;

			if (!HasReport())
			{
				return true;
			}

			// The name uses the local time formatted as yyyyMMdd_HHmmss, so two sends within the
			// same second write the same file, which FileMode.Create overwrites.
			string strZipFile = Path.Combine(
				GlobalData.CrashPath,
				string.Format("Dump/{0}.zip", DateTime.Now.ToString("yyyyMMdd_HHmmss")));

			using (FileStream fsOut = new FileStream(strZipFile, FileMode.Create))
			{
				using (ZipArchive zipArchive = ZipArchive.OpenOnStream(fsOut, FileMode.OpenOrCreate, FileAccess.ReadWrite, false))
				{
					// The new zip sits in this same folder, but its .zip extension keeps it out of
					// the .dmp filter below.
					string[] fileList = Directory.GetFiles(Path.Combine(GlobalData.CrashPath, "Dump"));
					for (int i = 0; i < fileList.Length; ++i)
					{
						if (Path.GetExtension(fileList[i]).ToLower() == ".dmp")
						{
							var zfileInfo = zipArchive.AddFile(Path.GetFileName(fileList[i]),
								ZipArchive.CompressionMethodEnum.Deflated,
								ZipArchive.DeflateOptionEnum.Normal);

							using (Stream s = zfileInfo.GetStream(FileMode.Open, FileAccess.ReadWrite))
							{
								byte[] bytes = File.ReadAllBytes(fileList[i]);
								s.Write(bytes, 0, bytes.Length);
								s.Flush();
								s.Close();
							}
						}
					}

					// The log files are opened with FileShare.ReadWrite so they can be read while
					// another handle still has them open for writing. A read error is ignored and
					// leaves that entry empty.
					if (File.Exists(GlobalData.AppLogFilePath))
					{
						var zfileInfo = zipArchive.AddFile("AppTrace.log",
							ZipArchive.CompressionMethodEnum.Deflated,
							ZipArchive.DeflateOptionEnum.Normal);

						using (Stream s = zfileInfo.GetStream(FileMode.Open, FileAccess.ReadWrite))
						{
							FileStream fs = new FileStream(GlobalData.AppLogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
							byte[] bytes = new byte[fs.Length];
							try
							{
								fs.Read(bytes, 0, (int)fs.Length);
								s.Write(bytes, 0, (int)fs.Length);
							}
							catch (Exception ex) { }
							finally
							{
								fs.Close();
								s.Flush();
								s.Close();
							}
						}
					}
					if (File.Exists(GlobalData.CrashLogPath))
					{
						using (Stream  s = zipArchive.AddFile("Crash.log",
							ZipArchive.CompressionMethodEnum.Deflated,
							ZipArchive.DeflateOptionEnum.Normal).GetStream(FileMode.Open, FileAccess.ReadWrite))
						{
							FileStream fs = new FileStream(GlobalData.CrashLogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
							byte[] bytes = new byte[fs.Length];
							try
							{
								fs.Read(bytes, 0, (int)fs.Length);
								s.Write(bytes, 0, (int)fs.Length);
							}
							catch (Exception ex) { }
							finally
							{
								fs.Close();
								s.Flush();
								s.Close();
							}
						}
					}
				}
				fsOut.Flush();
				fsOut.Close();
			}

			// Pauses one second after the zip is closed and before it is attached. A second pause
			// follows the send, before the files are deleted.
			Thread.Sleep(1 * 1000);

			MailMessage mailMessage = null;
			try
			{
				mailMessage = new MailMessage();
				SmtpClient smtpClient = new SmtpClient(Constants.SMTP_SERVER);

				StringBuilder osVersion = new StringBuilder(100);
				GlobalUtil.GetOSVersion(osVersion);

				mailMessage.From = new MailAddress(Constants.SMTP_USERNAME);
				// Sender and recipient are both SMTP_USERNAME. The subject joins this assembly's
				// version, the OS version text and the host name.
				mailMessage.To.Add(Constants.SMTP_USERNAME);
				mailMessage.Subject = string.Format("dump:{0}|{1}_debug_{2}",
					Assembly.GetExecutingAssembly().GetName().Version.ToString(),
					osVersion.ToString(), Dns.GetHostName());
				mailMessage.Body = "Report";

				Attachment attachment = new Attachment(strZipFile);
				attachment.Name = Path.GetFileName(strZipFile);
				mailMessage.Attachments.Add(attachment);

				smtpClient.Port = Constants.SMTP_PORT;
				smtpClient.Credentials = new NetworkCredential(Constants.SMTP_USERNAME, Constants.SMTP_PWD);
				smtpClient.EnableSsl = true;
				smtpClient.Send(mailMessage);
				mailMessage.Dispose();

				bResult = true;

				Thread.Sleep(1 * 1000);

				// Runs only after Send returns, so a failed send keeps the dumps and the zip for
				// the next call. The message was disposed first, which releases the attachment's
				// hold on the zip so it can be deleted too.
				CleanCrashReport();
			}
			catch (Exception exp)
			{
			}
			finally
			{
				if (mailMessage != null)
				{
					mailMessage.Dispose();
				}
			}
			return bResult;
		}

		/// <summary>
		/// Deletes every file in Dump whatever its extension, and leaves subfolders alone. A file
		/// that fails to delete is skipped, and the rest are still removed.
		/// </summary>
		private static void CleanCrashReport()
		{
			if (Directory.Exists(GlobalData.CrashPath))
			{
				if (Directory.Exists(Path.Combine(GlobalData.CrashPath, "Dump")))
				{
					string[] fileList = Directory.GetFiles(Path.Combine(GlobalData.CrashPath, "Dump"));
					for (int i = 0; i < fileList.Length; ++i)
					{
                        try
                        {
                            File.Delete(fileList[i]);
                        }
                        catch (Exception ex) { }
					}
				}
			}
		}
	}
}
