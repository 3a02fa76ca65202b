// The site's user manager, as bill_edit asks the OWIN context for it (no sign-in goes through it).
public class CustomUserManager
{
}
