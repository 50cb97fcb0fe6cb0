"""FTP server for the tests: pyftpdlib on 127.0.0.1, PORT and ROOT from the command line, user
"user" with password "pass". SIZE is answered in ASCII mode too, since Mono's FtpWebRequest sends
no TYPE I before it."""
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        kept, self._current_type = self._current_type, 'i'
        try:
            return FTPHandler.ftp_SIZE(self, path)
        finally:
            self._current_type = kept


Handler.authorizer = DummyAuthorizer()
Handler.authorizer.add_user("user", "pass", sys.argv[2], perm="elradfmw")
FTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
