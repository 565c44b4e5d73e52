<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/Fattura">
    <html><head><title>Fattura</title></head><body><h1>Fattura numero <xsl:value-of select="Numero"/></h1></body></html>
  </xsl:template>
</xsl:stylesheet>
