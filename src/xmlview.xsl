<?xml version="1.0" encoding="utf-8"?>
<!-- Default style sheet: a page with an empty body, which XmlToHtmlParser fills with a list of
     every leaf field of the input. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/">
    <html>
      <head>
        <meta http-equiv="Content-Type" content="text/html; charset=utf-8"></meta>
      </head>
      <body></body>
    </html>
  </xsl:template>
</xsl:stylesheet>
