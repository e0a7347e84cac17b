/*
 * Carries the login credentials as a JSON body with the keys "username" and "password".
 */
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Up
{
    public class LoginUpDto
    {
        public LoginUpDto(string username, string password)
        {
            Username = username;
            Password = password;
        }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
